namespace PELDEBEX.ServerCluster.MetaData
{
    /// <summary>
    /// Data type of a custom field. Multiple-choice and picklist values are lists of strings.
    /// </summary>
    public enum DataType
    {
        Text,
        MultipleChoice,
        Picklist
    }
}
