// The host example: does Unity's part for the game. It sets the data folder, points Server.Request
// at the server from its argument, registers the scenes, loads scene 0 and runs frames. Standard
// input stands in for the device's taps (see README.md for the commands).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            string data = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "PlayerData");
            Directory.CreateDirectory(data);
            Application.persistentDataPath = data;
            Scenes.Register(url);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            var commands = new Commands();
            float waitUntil = 0f;
            bool running = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            EngineHost.Run(() =>
            {
                if (Time.realtimeSinceStartup < waitUntil)
                    return true;
                if (lines.TryTake(out string command))
                {
                    Console.WriteLine("> " + command);
                    try
                    {
                        running = commands.Execute(command, out float wait);
                        waitUntil = Time.realtimeSinceStartup + wait;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                    }
                }
                return running;
            });
            // quit, or the end of the input, closes the app as on a phone: it loses the focus,
            // then quits (after Application.Quit, Run has sent OnApplicationQuit already).
            if (!EngineHost.QuitRequested)
            {
                EngineHost.ApplicationFocus(false);
                EngineHost.ApplicationQuit();
            }
            return 0;
        }
    }
}
