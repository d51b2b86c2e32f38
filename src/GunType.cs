/// <summary>
/// Kind of gun: Scenes makes the rifle SemiAuto and the sword Sword.
/// </summary>
public enum GunType
{
    SemiAuto,
    Sword
}
