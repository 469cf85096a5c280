// Stand-in for the Video library that drives the cameras' encoders (a device; no encoder is
// reachable here). The camera list and each camera's place come from Devices.txt in the working
// folder, one camera a line: area,device,longitude,latitude,high. No video is ever opened.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Video
{
    public class VideoBase : UserControl
    {
        private const string DeviceFile = "Devices.txt";

        public bool IsInitialized { get; private set; }
        public bool IsOpened { get; private set; }
        public bool IsAnalyzing { get; private set; }
        public bool IsRecording { get; private set; }
        public bool IsCruising { get; private set; }
        /// <summary>X in pixels of the full-size map.</summary>
        public double Longitude { get; private set; }
        /// <summary>Y in pixels of the full-size map.</summary>
        public double Latitude { get; private set; }
        /// <summary>Height in metres.</summary>
        public uint High { get; private set; }
        /// <summary>The camera's pan.</summary>
        public short nUDHorizon { get; private set; }
        /// <summary>The camera's tilt.</summary>
        public short nUDVertical { get; private set; }

        private static List<string[]> ReadDevices()
        {
            List<string[]> lines = new List<string[]>();
            if (!File.Exists(DeviceFile))
                return lines;
            foreach (string line in File.ReadAllLines(DeviceFile))
            {
                string[] fields = line.Split(',');
                if (fields.Length == 5)
                    lines.Add(fields);
            }
            return lines;
        }

        /// <summary>
        /// Areas in file order, each with its devices in file order.
        /// </summary>
        public static Dictionary<string, List<string>> GetAreaDeviceList()
        {
            Dictionary<string, List<string>> areas = new Dictionary<string, List<string>>();
            foreach (string[] fields in ReadDevices())
            {
                if (!areas.ContainsKey(fields[0]))
                    areas.Add(fields[0], new List<string>());
                areas[fields[0]].Add(fields[1]);
            }
            return areas;
        }

        public void Initialize(string area, string device)
        {
            foreach (string[] fields in ReadDevices())
            {
                if (fields[0] == area && fields[1] == device)
                {
                    Longitude = double.Parse(fields[2], CultureInfo.InvariantCulture);
                    Latitude = double.Parse(fields[3], CultureInfo.InvariantCulture);
                    High = uint.Parse(fields[4], CultureInfo.InvariantCulture);
                    IsInitialized = true;
                }
            }
        }

        public void StopAnalyze()
        {
            IsAnalyzing = false;
        }

        public void StopRecord()
        {
            IsRecording = false;
        }

        public void StopCruise()
        {
            IsCruising = false;
        }

        public virtual void CloseVideo()
        {
            IsOpened = false;
        }

        public void LogoutEncoder()
        {
            IsInitialized = false;
        }
    }
}
