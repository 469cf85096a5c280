/*
 * Remembers one area and device pair as the current selection and tests whether a given pair
 * equals it. Both start empty, and BSelected compares the strings by value, so it is true only
 * when both area and device match.
 */
namespace ForestFirePreventionGeography
{
    class DeviceState
    {
        string area;
        string device;

        public string Area
        {
            get { return this.area; }
        }
        public string Device
        {
            get { return this.device; }
        }

        public DeviceState()
        {
            this.area = string.Empty;
            this.device = string.Empty;
        }
        public void SetSelInfo(string area, string device)
        {
            this.area = area;
            this.device = device;
        }
        public bool BSelected(string area, string device)
        {
            if (this.area == area && this.device == device)
            {
                return true;
            }
            return false;
        }
    }
}
