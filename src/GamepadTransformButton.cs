namespace GrimmMod.Survivors.Grimm
{
    // A pad button along the D-pad; None turns the pad bind off.
    public enum GamepadTransformButton
    {
        None,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight
    }
}
