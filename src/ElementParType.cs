namespace SydaTia.Game
{
    /// <summary>
    /// Effect pool keys, one per Boss5 step: the names are the pooled prefab names.
    /// </summary>
    public enum ElementParType
    {
        WindPar,
        FirePar,
        WaterPar,
        ElectricityPar,
    }

    public enum ElementParType2
    {
        WindPar2,
        FirePar2,
        WaterPar2,
        ElectricityPar2,
    }
}
