/// <summary>
/// Message severity levels and left/right, top/bottom, front/back or center choices per axis.
/// </summary>
public enum SA_PD_MessageType
{
    None = 0,
    Info = 1,
    Warning = 2,
    Error = 3,
}

public enum SA_VertexX
{
    Left = 0,
    Right = 1,
    Center = 2,
}

public enum SA_VertexY
{
    Top = 0,
    Bottom = 1,
    Center = 2,
}

public enum SA_VertexZ
{
    Front = 0,
    Back = 1,
    Center = 2,
}
