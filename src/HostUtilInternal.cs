/*
 * Keeps a table of alternate hosts, read from the "HOST" config entries, and rewrites a URL's host
 * to the next alternate in turn. parserHost must run first. Until it does, or when the URL's host
 * has no entry, fetchUrl returns oriUrl unchanged.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// 配合DNS解析
/// </summary>
public sealed class HostUtilInternal
{
    static Dictionary<string, List<string>> hostDict = new Dictionary<string, List<string>>();
    /// <summary>
    /// 读取host，用来生成hostDict
    /// </summary>
    public static void parserHost()
    {
        string[] hostarry = ConfigFileParser.Instance.getAll("HOST");
        if (hostarry != null)
        {
            hostDict.Clear();
            foreach (string hostline in hostarry)
            {
                string[] hosts = hostline.Split(',');
                string key = hosts[0];
                List<string> hostlist = new List<string>();
                // The list keeps the key itself at index 0, so the rotation includes the key host.
                for (int i = 0; i < hosts.Length; i++)
                {
                    hostlist.Add(hosts[i]);
                }
                // A repeated key makes Add throw, leaving the entries before it in place.
                hostDict.Add(key, hostlist);
            }
        }
    }
    /// <summary>
    /// 使用vhost来伪装请求
    /// </summary>
    public static string fetchUrl(string oriUrl, string curUrl)
    {
        Uri oriUri = new Uri(oriUrl);
        Uri curUri = new Uri(curUrl);

        string ohost = oriUri.Host;
        string oldhost = curUri.Host;
        string url = oriUrl;

        if (hostDict.ContainsKey(ohost))
        {
            List<string> urlList = hostDict[ohost];
            int curindex = -1;
            for (int i = 0; i < urlList.Count; i++)
            {
                string oldurl = urlList[i];
                if (oldurl.Equals(oldhost))
                {
                    curindex = i;
                    break;
                }
            }
            // Picks the entry after the current host and wraps around. With a,b,c and current host
            // c, 2 becomes 3 then 0, giving a. A host not in the list gives -1 then 0.
            curindex++;
            curindex %= urlList.Count;
            url = oriUrl.Replace(ohost, urlList[curindex]);
        }
        else
        {
            url = oriUrl;
        }
        return url;
    }
}
