using System;

namespace ForestFirePreventionGeography
{
    /// <summary>
    /// The area and device of the camera whose video is to be opened.
    /// </summary>
    public class DeviceInfoArgs : EventArgs
    {
        public readonly string Area;
        public readonly string Device;
        public DeviceInfoArgs(string area, string device)
        {
            Area = area;
            Device = device;
        }
    }
}
