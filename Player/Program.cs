// The start. Does Unity's part for the scene "main" on the engine stand-in: the scene is a GameObject named
// GameApp carrying GameApp, ResLoader, WWWFileHandle, Pay and NGController, with a child Sound, beside the
// empty world nodes that GameWorld.Init looks up (one root object per EGameWorldNode). Then it runs frames,
// about 30 a second so that network replies arrive in real time, until Application.Quit or --frames N, and
// prints the errors the player loop caught. --data DIR sets Application.persistentDataPath (default: a
// "persistent" folder beside the program); --platform NAME sets Application.platform (a RuntimePlatform name,
// default WindowsPlayer). The scene's UI (UI Root and its panels) is engine scene content,
// which is not written: nothing of it is made here, so the game stops before its first screen (Loading).
using System;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = -1;
            string data = null; // null: the engine's default folder
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--frames")
                    frames = int.Parse(args[++i]);
                else if (args[i] == "--data")
                    data = args[++i];
                else if (args[i] == "--platform")
                    Application.platform = Enum.Parse<RuntimePlatform>(args[++i]);
            }
            Application.persistentDataPath = data;
            Application.RegisterScene("main", BuildMainScene);
            Application.LoadLevel("main");

            for (int frame = 0; frame != frames && !PlayerLoop.QuitRequested; frame++)
            {
                PlayerLoop.Frame();
                Thread.Sleep(1000 / 30);
            }
            PlayerLoop.Quit();

            Console.WriteLine("Errors: " + PlayerLoop.Errors.Count);
            for (int i = 0; i < PlayerLoop.Errors.Count && i < 3; i++)
                Console.WriteLine(PlayerLoop.Errors[i]);
            return PlayerLoop.Errors.Count == 0 ? 0 : 1;
        }

        /// <summary>
        /// The scene "main". GameApp's object is inactive while its components are added, so every Awake
        /// runs once all of them are there: GameApp's Awake fetches the others.
        /// </summary>
        public static void BuildMainScene()
        {
            foreach (EGameWorldNode node in Enum.GetValues(typeof(EGameWorldNode)))
                new GameObject(node.ToString());

            GameObject app = new GameObject("GameApp");
            app.SetActive(false);
            app.AddComponent<GameApp>();
            app.AddComponent<ResLoader>();
            app.AddComponent<WWWFileHandle>();
            app.AddComponent<Pay>();
            app.AddComponent<NGController>();
            new GameObject("Sound").transform.parent = app.transform;
            app.SetActive(true);
        }
    }
}
