// Stand-in for the ASAM ODS model (ASAM.ODS.BaseModel, ASAM.ODS.NVH), which can't be had here:
// only the physical dimension types and the member that ZALMEZO.AnalysisCommon uses.
namespace ASAM.ODS.BaseModel
{
    /// <summary>
    /// The physical dimension of a quantity; TimeExp is the exponent of time in it.
    /// </summary>
    public class AoPhysicalDimension
    {
        public int TimeExp { get; set; }
    }
}

namespace ASAM.ODS.NVH
{
    public class NVHPhysicalDimension : ASAM.ODS.BaseModel.AoPhysicalDimension
    {
    }
}
