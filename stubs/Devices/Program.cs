/*
 * Device stand-ins for the controller, one program for every link:
 *   Devices usb N [--version V] [--first-id ID] [--bad-check ID] [--anchor-off] [--at X,Y/X,Y/...]
 * starts the USB ground radio with N drones (ids ID, ID+1, ...; 1 by default), each reporting
 * formation-info version V (6 by default). It prints the line SOLRADOR_SERIAL_DEVICES=... that the
 * program's serial-device list reads, then takes lines on standard input:
 *   move ID X Y Z   puts a drone at X Y Z centimetres     drop ID / back ID   takes it out of / into range
 *   state           prints every drone's state           quit
 * --bad-check ID makes that drone's check code come out wrong; --anchor-off moves the fourth
 * anchor off the x axis, so the one-key calibration measures it there. --at puts the drones, in id
 * order, at the given X,Y centimetres (as `move` takes them) instead of 1 m apart in rows of 10.
 *   Devices wifi N [--version V] [--first-id ID] [--bad-check ID] [--no-start ID] [--port P]
 * starts N Wi-Fi drones on loopback that hear the program's broadcasts at UDP port P (9001, the
 * config's Socket.PortWifiTarget) and connect to the server it announces (WifiDrones.cs); same
 * lines on standard input. --no-start ID makes that drone miss the start commands until it is
 * next told to land.
 *   Devices uwb N [--version V] [--first-id ID] [--bad-check ID] [--port P]
 * starts the UWB relay with N drones at UDP 127.0.0.1:P (9101, the config's Socket.PortUwbTarget;
 * UwbRelay.cs); same lines on standard input, and `noack STEP` / `ack STEP` to stop and resume
 * one of its answers (status, flag3, flag1, droneid, page, data, flag2).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devices
{
    public static class Program
    {
        private const string VendorId = "1A86";
        private const string ProductId = "7523";

        public static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "usb" && args[0] != "wifi" && args[0] != "uwb" || !int.TryParse(args[1], out int count))
            {
                Console.Error.WriteLine("usage: Devices usb|wifi|uwb N [--version V] [--first-id ID] [--bad-check ID] [--anchor-off] [--no-start ID] [--port P]");
                return 2;
            }
            byte version = (byte)Option(args, "--version", 6);
            int firstId = Option(args, "--first-id", 1);
            int badCheck = Option(args, "--bad-check", -1);
            var drones = new List<Drone>();
            for (int i = 0; i < count; i++)
            {
                var drone = new Drone(firstId + i, version, (short)(100 + i % 10 * 100), (short)(100 + i / 10 * 100));
                if (drone.Id == badCheck) drone.CheckFault = 1;
                drone.StartFault = drone.Id == Option(args, "--no-start", -1);
                drone.Log += Console.WriteLine;
                drones.Add(drone);
            }
            string[] at = Array.IndexOf(args, "--at") is int atIndex && atIndex >= 0 && atIndex + 1 < args.Length ? args[atIndex + 1].Split('/') : Array.Empty<string>();
            for (int i = 0; i < Math.Min(at.Length, drones.Count); i++)
            {
                string[] xy = at[i].Split(',');
                drones[i].X = short.Parse(xy[0]);
                drones[i].Y = short.Parse(xy[1]);
            }
            int[][] anchors =
            {
                new[] { 0, 0, 0 }, new[] { 0, 3000, 0 }, new[] { 2000, 3000, 0 },
                new[] { 2000, args.Contains("--anchor-off") ? 500 : 0, 0 }
            };

            WifiDrones wifi = null;
            UwbRelay relay = null;
            if (args[0] == "uwb")
            {
                relay = new UwbRelay(drones, Option(args, "--port", 9101), 10);
                relay.Start();
                Console.WriteLine($"relay: {count} drones, listening on UDP 127.0.0.1:{Option(args, "--port", 9101)}");
            }
            else if (args[0] == "wifi")
            {
                wifi = new WifiDrones(drones, Option(args, "--port", 9001), 10);
                wifi.Start();
                Console.WriteLine($"wifi: {count} drones hearing on UDP port {Option(args, "--port", 9001)}");
            }
            else
            {
                var radio = new UsbRadio(drones, anchors);
                radio.Open();
                Console.WriteLine($"SOLRADOR_SERIAL_DEVICES={VendorId},{ProductId},RADIO0001,{radio.PortName}");
            }
            Console.Out.Flush();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                if (relay != null && relay.Command(words)) continue;
                if (words[0] == "state")
                {
                    foreach (Drone d in drones)
                        Console.WriteLine($"drone {d.Id}: at {d.X},{d.Y},{d.Z} {(d.Dropped ? "dropped" : d.Running ? "running" : "idle")} check {d.CheckCode} light {d.Light}" +
                                          (wifi == null ? "" : $" timing {d.Timing} {(wifi.IsConnected(d) ? "connected" : "not connected")}"));
                    if (wifi != null) Console.WriteLine("wifi: " + wifi.Heard);
                    continue;
                }
                Drone drone = words.Length > 1 && int.TryParse(words[1], out int id) ? drones.FirstOrDefault(d => d.Id == id) : null;
                if (drone == null)
                {
                    Console.WriteLine("no such drone: " + line);
                    continue;
                }
                switch (words[0])
                {
                    case "move" when words.Length == 5:
                        drone.X = short.Parse(words[2]);
                        drone.Y = short.Parse(words[3]);
                        drone.Z = short.Parse(words[4]);
                        break;
                    case "drop":
                        drone.Dropped = true;
                        break;
                    case "back":
                        drone.Dropped = false;
                        break;
                    default:
                        Console.WriteLine("unknown: " + line);
                        continue;
                }
                Console.WriteLine($"drone {drone.Id}: {line}");
            }
            return 0;
        }

        private static int Option(string[] args, string name, int fallback)
        {
            int at = Array.IndexOf(args, name);
            return at >= 0 && at + 1 < args.Length && int.TryParse(args[at + 1], out int value) ? value : fallback;
        }
    }
}
