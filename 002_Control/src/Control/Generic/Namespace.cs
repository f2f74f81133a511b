/*
 * Two enums: EventType lists what EventNotifier raises, and the BaseNotifierType values are bit
 * masks that BaseNotifier tests against report byte 1.
 */
namespace Control.Generic
{
    public enum EventType
    {
        AirMode = 0x00,
        ALS = 0x01,
        BrightnessInc = 0x02,
        BrightnessDec = 0x03,
        Dock = 0x04,
        Normal = 0x05,
        Stealth = 0x06,
        AutoRotation = 0x07,
        Touch = 0x08
    }

    public enum BaseNotifierType
    {
        Device = 0x40,
        AirMode = 0x80,
        KbFilter = 0xC0,
        Unknown = 0xFF
    }
}
