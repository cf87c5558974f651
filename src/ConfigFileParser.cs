/*
 * Reads INI-style text into one shared store of sections, each a key-to-value dictionary, and
 * answers lookups by section and key. Both parse methods go line by line, trimming each line:
 * blank lines and lines starting with '#' are skipped, a [name] line opens or reopens a section,
 * and a key = value; line goes into the current section. The first line that fits neither pattern
 * ends parsing and keeps what was already read, and if the first real line is not a header nothing
 * is read at all. Data accumulates across calls on Instance, with later values for a key
 * overwriting earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ArabicSupportInternal;

// 专门用于进行读取ini这类的Section文件
// 相同Section的内容最好是放在一起，读取的时候会做处理
public class ConfigFileParser
{
	/// <summary>
	/// Keyed by exact section name; reopened or reparsed sections merge into the same SectionInfo,
	/// and only deleteSection removes one.
	/// </summary>
	private Dictionary<string, SectionInfo> m_fileContent = new Dictionary<string, SectionInfo>();
	
	private string m_sectionBMark;
	private string m_sectionEMark;
	private string m_recordEMark;
	private string m_commentMark;

	private static ConfigFileParser m_instance = null;
	
	/// <summary>
	/// Private, so Instance is the only way in; the marks must be single characters because
	/// extractSection strips exactly one character from each end.
	/// </summary>
	private ConfigFileParser (string sectionBMark = "[", string sectionEMark = "]", string recordEMark = ";", string commentMark = "#")
	{
		m_sectionBMark = sectionBMark;
		m_sectionEMark = sectionEMark;		
		m_recordEMark  = recordEMark;
		m_commentMark  = commentMark;
	}

	public static ConfigFileParser Instance
	{
		get
		{
			if (m_instance == null) 
			{
				m_instance = new ConfigFileParser ("[", "]", ";", "#");
			}
			
			return m_instance;
		}
	}

	public void parseWithFilePath(string filePath)
	{
		bool beginParse = false;

		// StreamReader detects a byte order mark and otherwise reads UTF-8.
		StreamReader reader = new StreamReader(filePath);
		string line = string.Empty;
		string sectionName = string.Empty;
		SectionInfo curSectionInfo = null;
		
		while((line = reader.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
			{
				// 空行不处理
				continue;
			}
			if (line.StartsWith(m_commentMark))
			{
				continue;
			}
			
			if(beginParse)
			{
				if (extractSection(line, out sectionName))
				{
					curSectionInfo = addSection(sectionName);
				}
				else 
				{
					string key, value;
					if (extractKeyValue (line, out key, out value))
					{
						if (curSectionInfo!=null) 
						{
							curSectionInfo.Add(key, value);
						}
					}
					else
					{
						// A line that is neither header nor record, such as a=b without the
						// closing semicolon, stops the whole parse; later lines, valid or not, are
						// dropped.
						break;
					}
				}
			}
			else 
			{
				if (extractSection(line, out sectionName))
				{
					curSectionInfo = addSection(sectionName);
					beginParse = true;
				}
				else 
				{
					break;
				}
			}
		}
		
		reader.Close();
	}
	
	//由于个别文字不支持替换，所以先存储后替换.因为字典不允许边遍历边替换，暂时这样解决
	public void replaceStr(string section,string oriStr,string newStr)
	{
		if (m_fileContent.ContainsKey(section))
		{
			SectionInfo info = m_fileContent[section];
			// Example: with a stored value "x{n}y", replaceStr(section, "{n}", "!") leaves "x!y";
			// values without oriStr are untouched and an unknown section does nothing.
			Dictionary<string,string> tmp = new Dictionary<string, string>();
			info.listItem( (K, V) =>{
				if (V.Contains(oriStr))
				{
					string str = V.Replace(oriStr,newStr);
					tmp.Add(K,str);
				}
			});

			foreach (KeyValuePair<string,string> kv in tmp)
			{
				info.Replace(kv.Key,kv.Value);
			}

		}

	}


	
	// 直接从字符串内容进行初始化
	public void parseWithFileContent(string content)
	{
		bool beginParse = false;
		string line, sectionName, key, value;
		SectionInfo curSectionInfo = null;
		
		// Lines are trimmed, as in parseWithFilePath, so CRLF content and indented lines parse alike.
		string[] splited = content.Split('\n');
		int i= 0;
		while(i < splited.Count())
		{
			line = splited[i].Trim();
			i++;
			if (line == null || line.Length == 0)
			{
				continue;
			}
			if (line.StartsWith(m_commentMark))
			{
				continue;
			}
			
			if(beginParse)
			{
				if (extractSection(line, out sectionName))
				{
					curSectionInfo = addSection(sectionName);
					continue;
				}
				else if (extractKeyValue (line, out key, out value))
				{
					if (curSectionInfo != null) 
					{
						curSectionInfo.Add(key, value);
					}
					continue;
				}
				else
				{
					break;
				}

			}
			else 
			{
				if (extractSection(line, out sectionName))
				{
					curSectionInfo = addSection(sectionName);
					beginParse = true;
					continue;
				}
				else 
				{
					break;
				}
			}
		}
	}
	
	// 根据Section和key取Value
	public string getValue(string section, string key)
	{
		string value = string.Empty;
		
		if (m_fileContent.ContainsKey(section)) 
		{
			value = m_fileContent[section].getValue(key);
			// Shaping is applied per read, so m_fileContent keeps the unshaped text and replaceStr
			// still matches against it.
			if (section == AppConfig.CONFIG_OF_SECTION_MESSAGE && 
			    AppConfig.Language == ELanguage.AR)
			{
				value = ArabicFixer.Fix(value, false, false);
			}
		}

		return value;
	}
	
	// 根据段落名取得整个段落
	public string[] getAll(string section)
	{
		if (m_fileContent.ContainsKey (section)) 
		{
			// The order of the returned values follows Dictionary enumeration, which the type does
			// not promise; a missing section gives null here but an empty string from getValue.
			return m_fileContent[section].getAll();
		}
		return null;
	}
	
	// 增加一个Section
	private SectionInfo addSection(string section)
	{
		SectionInfo sectionInfo;
		// A repeated header gets back its existing SectionInfo, so [A] appearing twice merges both
		// groups of keys.
		m_fileContent.TryGetValue(section, out sectionInfo);
		if (sectionInfo == null) 
		{
			sectionInfo = new SectionInfo();
			m_fileContent.Add(section, sectionInfo);
		}
		return sectionInfo;
	}

	// 删除一个Section
	public void deleteSection(string section)
	{
		m_fileContent.Remove (section);
	}
	
	// 增加一个key与value
	private void addValue(string section, string key, string value)
	{
		SectionInfo sectionInfo;
		m_fileContent.TryGetValue(section, out sectionInfo);
		if (sectionInfo == null) 
		{
			sectionInfo = addSection(section);
		}
		sectionInfo.Add(key, value);
	}
	
	// 提取出来Section
	private bool extractSection(string line, out string section)
	{
		bool ret = false;
		section = string.Empty;

		if (line.StartsWith(m_sectionBMark) && line.EndsWith(m_sectionEMark)) 
		{
			// The name is taken verbatim: [ HOST ] gives " HOST ", and [] gives an empty name.
			section = line.Substring(1, line.Length - 2);			
			ret = true;
		}
		return ret;
	}
	
	// 提取出来key和value
	private bool extractKeyValue(string line, out string key, out string value)
	{
		bool ret = false;
		key = string.Empty;
		value = string.Empty;

		if (line.EndsWith(m_recordEMark))
		{
			int equalPos = line.IndexOf('=');

			if (equalPos >= 0 && equalPos < line.Length)
			{
				string k = line.Substring(0, equalPos);

				int endMarkPos = line.LastIndexOf(m_recordEMark);
				// The key is everything before the first '=' and the value runs to the last ';',
				// both trimmed: "k = a=b;c ;" gives key "k" and value "a=b;c".
				string v = line.Substring(equalPos + 1, endMarkPos - equalPos - 1);
				// value 允许带空格，去idkey的时候进行处理
				key = k.Trim();
				value = v.Trim();
				ret = true;
			}
		}
		
		return ret;
	}
}

// 配置文件的节点信息，存key--value
internal class SectionInfo
{
	private Dictionary<string, string> m_infoDict = new Dictionary<string, string>();

	public SectionInfo()
	{
	}

	public void Add(string key, string value) 
	{
		// Later records win: a=1; followed by a=2; in the same section leaves "2".
		if (!m_infoDict.ContainsKey (key)) 
		{
			m_infoDict.Add(key, value);
		}
		else
		{
			m_infoDict[key]=value;
		}
	}

    public void Replace(string key, string value) 
    {
        // Both branches assign, so this also adds a key that was missing.
        if (m_infoDict.ContainsKey (key)) 
        {
            m_infoDict[key] = value;
        }
        else
        {
            m_infoDict[key]=value;
        }
    }

    // 取的key值对应的value，否则返回empty
    public string getValue(string key)
	{
        if (m_infoDict.ContainsKey(key))
        {
            return m_infoDict[key];
        }

        return string.Empty;
	}

	// 取得所有的value
	public string[] getAll()
	{
		return m_infoDict.Values.ToArray();
	}
	
	// 列举所有的键值对
	public void listItem(Action<string, string> func)
	{
		// func must not add keys to this dictionary while the loop runs, or the enumeration throws
		// InvalidOperationException.
		foreach (var KV in m_infoDict)
		{
			func(KV.Key, KV.Value);
		}
	}
}
