/*
 * Kinds of temperature plant; TempControl stores one as its numeric value, counted from 0.
 */
namespace calravia.Common.Entities.Configurators
{
    public enum OmzTempControlTypes
    {
        DamperHeaterAndAc,
        HeatAndAutomaticAc,
        HeatAndCool,
        HeatAndCoolAc,
        HeatAndCoolAutomaticAc,
        HeatAndCoolManualAc,
    }
}
