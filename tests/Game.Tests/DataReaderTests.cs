/*
 * Checks DataReader's targeting-info lookup on a fresh reader.
 */
using Xunit;

public class DataReaderTests
{
    [Fact]
    public void GivesEmptyForAnUnknownTypeAndTheLastInfoAdded()
    {
        var reader = new DataReader();
        var first = new UnitTargetingInfo();
        var second = new UnitTargetingInfo();

        // An unknown creature type gives the shared Empty info.
        Assert.Same(UnitTargetingInfo.Empty, reader.GetUnitTargetingInfo(CreatureTemplate.CreatureType.h_cop));
        reader.AddUnitTargetingInfo(CreatureTemplate.CreatureType.h_cop, first);
        reader.AddUnitTargetingInfo(CreatureTemplate.CreatureType.h_cop, second);

        // A second add for the same type replaces the first, and the shared instance from
        // GetInstance is not touched by this reader.
        Assert.Same(second, reader.GetUnitTargetingInfo(CreatureTemplate.CreatureType.h_cop));
        Assert.Same(UnitTargetingInfo.Empty, DataReader.GetInstance().GetUnitTargetingInfo(CreatureTemplate.CreatureType.h_cop));
    }
}
