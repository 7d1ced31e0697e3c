namespace VehicleDynamics
{
    public interface IGearbox
    {
        int Gear();
        GearboxAutomaticGear GetAutomaticMode();
        bool IsAutomatic();
        bool IsManual();
        bool IsShifting();
        GearboxType Type();
        void SetAutomaticMode(int mode);
        void SetAutomaticMode(GearboxAutomaticGear mode);
        void ShiftSecuencialGear(int shift);
        void SetHandBrakeParking(int mode);
        void SetBlocked(bool isBlocked);
        bool SetManualGear(int gear);
        void ShiftAutomaticMode(int shift);
        void ShiftManualGear(int shift);
        void SetAutoManualButton();
        bool IsBlocked { get; }
        int ForwardGearCount { get; set; }
        int ReverseGearCount { get; set; }
        bool AutomaticGearUpRequiresThrottle { get; set; }
    }
}
