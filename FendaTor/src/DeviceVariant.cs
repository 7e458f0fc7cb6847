namespace FendaTor
{
    /// <summary>
    /// One entry of a pedals or handbrake variant list: the index saved in the user settings,
    /// the picture and the name shown.
    /// </summary>
    public class DeviceVariant
    {
        public int IdDeviceVariant { get; set; }
        public string PicDeviceVariant { get; set; }
        public string NameDeviceVariant { get; set; }
    }

    /// <summary>
    /// One entry of a steering wheel variant list.
    /// </summary>
    public class SteeringWheelVariant
    {
        public uint IdRimVariant { get; set; }
        public string PicWheelRimVariant { get; set; }
        public string NameWheelRimVariant { get; set; }
    }
}
