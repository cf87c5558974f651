// Stand-in for the NGUI plug-in: a widget drawing a texture.
public class UITexture : UIWidget
{
}
