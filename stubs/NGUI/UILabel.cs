// Stand-in for the NGUI plug-in: a widget showing a line of text.
public class UILabel : UIWidget
{
    private string m_text = string.Empty;

    public string text
    {
        get
        {
            return m_text;
        }
        set
        {
            m_text = value ?? string.Empty;
        }
    }
}
