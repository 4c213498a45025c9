using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs the engine would load from assets, built in code.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Switch", BuildSwitch);
        Engine.RegisterScene("Hall", BuildHall);
        Engine.RegisterScene("Shop", HallScene.BuildShop);
        Engine.RegisterScene("Login", HallScene.BuildLogin);
        // The scene of the test asset bundle (LoadAssetBundle loads it once the bundle is loaded).
        Engine.RegisterScene("SwitchTest", () => Build.Label(Build.Node<Canvas>(null, "Canvas").transform, "Text", "SwitchTest"));
        CatanScene.Register();
        Engine.RegisterResource("Prefabs/Stones/toast", Engine.Prefab("toast", root =>
        {
            root.AddComponent<RectTransform>();
            Build.Node<Image>(root.transform, "Image");
            Text text = Build.Label(root.transform, "Text");
            text.fontSize = 30;
        }));
    }

    static void BuildSwitch()
    {
        Build.Camera();
        new GameObject("Switch").AddComponent<SwitchScene>();
    }

    static void BuildHall()
    {
        HallScene.Build();
    }
}
