/// <summary>
/// The four kinds an attachment can be, one for each slot a gun may expose.
/// </summary>
public enum AttachmentType
{
    Cross,
    Handle,
    Sight,
    Silencer
}
