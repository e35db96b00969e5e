namespace WELVAVEX.Client.Commom.Enums
{
    /// <summary>
    /// What an edit dialog or a request does to a record. The screens switch over it and keep it
    /// as a number (e.g. in ReqBaseDTO.IntTag); each spelling the callers use is its own value,
    /// except where a dialog reads under one name what its callers pass under another: the
    /// combination dialog (EditComposeDlgViewModel) reads _Add and _Edit, the combination screens
    /// pass Add and Update or Modify.
    /// </summary>
    public enum OperType
    {
        NONE,
        Add,
        ADD,
        Update,
        UPDATE,
        Mofidy,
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
        _Add = Add,
        Modify = Update,
        _Edit = Update,
    }
}
