// The start example: plays the engine's part for the game. It points the build's auth server
// setting at the given address, builds the first scene (FirstScene) and steps the engine stand-in's
// frames in real time until the game asks to quit (or for a given number of frames, or until the
// sector scene is reached), then delivers OnApplicationQuit. It logs each loading stage as it
// passes and the signed-in user's id when the sector scene comes up.
//   dotnet run --project example -- --auth-url URL [--frames N] [--until-sector]
using System;
using System.Threading;
using Assets.Dependencies.Build;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.ViewModel.Base;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string authUrl = Environment.GetEnvironmentVariable("START_AUTH_URL");
            int? frames = null;
            var untilSector = false;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--auth-url":
                        authUrl = args[++i];
                        break;
                    case "--frames":
                        frames = int.Parse(args[++i]);
                        break;
                    case "--until-sector":
                        untilSector = true;
                        break;
                    default:
                        authUrl = null;
                        i = args.Length;
                        break;
                }
            }
            if (string.IsNullOrEmpty(authUrl))
            {
                Console.Error.WriteLine("Usage: Start --auth-url URL [--frames N] [--until-sector]   (or START_AUTH_URL=URL)");
                return 2;
            }

            BuildSettings.AuthServers.Url = authUrl;

            var sectorReached = false;
            StaticEvent.SubscribeSync<GlobalEventGameLoadingProgress>("Start", stage => Console.WriteLine("Loading stage: " + stage.Tag));
            AppViewModel.OnSceneSwitched += scene =>
            {
                Console.WriteLine("Scene: " + scene);
                if (scene == SceneId.Sector)
                {
                    sectorReached = true;
                    Console.WriteLine("Sector scene reached, signed in as user " + AppModel.UserId);
                }
            };

            FirstScene.Load();

            var frameTime = TimeSpan.FromSeconds(EngineLoop.FrameTime);
            for (var frame = 0; !EngineLoop.QuitRequested && (frames == null || frame < frames) && !(untilSector && sectorReached); frame++)
            {
                EngineLoop.Step();
                Thread.Sleep(frameTime);
            }

            EngineLoop.Quit();
            return untilSector && !sectorReached ? 1 : 0;
        }
    }
}
