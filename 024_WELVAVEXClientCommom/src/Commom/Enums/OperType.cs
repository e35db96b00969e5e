namespace WELVAVEX.Client.Commom.Enums
{
    /// <summary>
    /// What an edit dialog or a request does to a record. The screens switch over it and keep it
    /// as a number (e.g. in ReqBaseDTO.IntTag); each spelling the callers use is its own value.
    /// </summary>
    public enum OperType
    {
        NONE,
        Add,
        ADD,
        _Add,
        Update,
        UPDATE,
        Modify,
        Mofidy,
        _Edit,
        Del,
        DEL,
        QRY,
        QUERY,
        Open,
        OPEN,
        Copy,
        Merge,
        NoChange,
        Trans,
    }
}
