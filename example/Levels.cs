// The host's part of the game: what the engine's editor would hold as scenes, prefabs and input
// settings, built in code: levels 0 to 11, the three prefabs and the input axes.
using UnityEngine;

public static class Levels
{
    public static void Register()
    {
        Engine.AddAxis("Enter", "return");
        Engine.AddAxis("SW1", "k");
        Engine.AddAxis("SW2", "i");
        Engine.AddAxis("SW3", "o");
        Engine.AddAxis("SW4", "u");
        Engine.AddAxis("SW5", "l");
        Engine.AddAxis("SW6", "j");
        Engine.AddAxis("SliderLeft", "w", "s");
        Engine.AddAxis("SliderRight", "up", "down");
        Engine.AddAxis("RotaterLeft", "d", "a");
        Engine.AddAxis("RotaterRight", "right", "left");
        Engine.AddAxis("Accelerometer", "e", "q");

        Engine.AddPrefab("Prefabs/FailSign", new GameObject("FailSign"));
        var rotaterCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        rotaterCube.name = "RotaterCube";
        rotaterCube.AddComponent<RotaterGameCube>();
        Engine.AddPrefab("Prefabs/RotaterCube", rotaterCube);
        var sliderEnemy = GameObject.CreatePrimitive(PrimitiveType.Cube);
        sliderEnemy.name = "SliderEnemy";
        sliderEnemy.GetComponent<Collider>().isTrigger = true;
        sliderEnemy.AddComponent<SliderEnemy>();
        Engine.AddPrefab("Prefabs/SliderEnemy", sliderEnemy);

        Engine.AddLevel(0, () =>
        {
            new GameObject("Menu").AddComponent<Menu>();
            var camera = new GameObject("Main Camera");
            camera.transform.position = new Vector3(0, 1, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraShake>();
            var pet = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pet.name = "Pet";
            pet.AddComponent<Rigidbody>();
            pet.AddComponent<Pet>();
        });
        Engine.AddLevel(1, () => Game<AccelerometerGame>(GameObject.CreatePrimitive(PrimitiveType.Cube), "AccelerometerGame", 0));
        Engine.AddLevel(2, () => Game<SliderGame>(new GameObject(""), "SliderGame", 40));
        Engine.AddLevel(3, () => Game<ButtonGame>(new GameObject(""), "ButtonGame", 80));
        Engine.AddLevel(4, () => Game<RotaterGame>(new GameObject(""), "RotaterGame", 120));
        Engine.AddLevel(5, () =>
        {
            var game = new GameObject("Game");
            game.AddComponent<StartScenes>();
            game.AddComponent<TitleBar>();
        });
        Engine.AddLevel(6, () => new GameObject("GlobalRanks").AddComponent<GlobalRanks>());
        Engine.AddLevel(7, () =>
        {
            var network = new GameObject("NetworkManager");
            network.AddComponent<NetworkView>();
            network.AddComponent<NetworkManager>();
        });
        Engine.AddLevel(8, () => new GameObject("Credits").AddComponent<CreditScript>());
        Engine.AddLevel(9, () => new GameObject("Versus").AddComponent<Versus>());
        Engine.AddLevel(10, () => new GameObject("Result").AddComponent<Result>());
        Engine.AddLevel(11, () => new GameObject("TestHUD").AddComponent<TestHUD>());
    }

    static void Game<T>(GameObject game, string name, float x) where T : MonoBehaviour
    {
        game.name = name;
        game.transform.position = new Vector3(x, 0, 0);
        game.AddComponent<T>();
        var camera = new GameObject(name + "Cam");
        camera.transform.position = new Vector3(x, 0, -10);
        camera.AddComponent<Camera>();
    }
}
