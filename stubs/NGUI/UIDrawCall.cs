// Stand-in for the NGUI plug-in: one batch of widgets drawn at a render queue.
public class UIDrawCall
{
    public int renderQueue = 3000;
}
