// The host's part: the loading scene's objects that GameLauncher.InitCompotents looks up, as the game's scene would hold them.
using UnityEngine;

public static class Scene
{
    public static GameObject Build()
    {
        GameObject root = new GameObject("DefalutLoad");
        add<UITexture>(root, "logotexture");
        GameObject bg = add<Transform>(add<Transform>(root, "par"), "parBg");
        add<UILabel>(bg, "LoadingTextLable");
        // CNTips starts inactive.
        add<UILabel>(bg, "CNTips").SetActive(false);
        add<UIProgressBar>(bg, "parSp");
        add<UILabel>(bg, "parTf");
        GameObject alert = add<Transform>(root, "Alert");
        add<UILabel>(add<UIButton>(alert, "okBtn"), "Label");
        add<UILabel>(add<UIButton>(alert, "cancelBtn"), "Label");
        add<UILabel>(alert, "Label");
        add<UILabel>(root, "version");
        add<Transform>(root, "BlackSp");
        add<Transform>(root, "Texture");
        return root;
    }

    private static GameObject add<T>(GameObject parent, string name) where T : Component
    {
        // The tree matches the paths Program.text asks for, such as par/parBg/parTf and
        // Alert/okBtn/Label.
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        // Every GameObject already has a Transform, so for Transform only the named child is made.
        if (typeof(T) != typeof(Transform))
        {
            go.AddComponent<T>();
        }
        return go;
    }
}
