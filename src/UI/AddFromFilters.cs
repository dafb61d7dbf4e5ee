namespace Constructor.UI
{
    /// <summary>
    /// Слот клапана, для которого окно AddFromDesk подбирает шлейф, ключ или реле.
    /// </summary>
    public enum AddFromValveFilters
    {
        AddToOpenMonitor,
        AddToCloseMonitor,
        AddToOpenCtrl,
        AddToCloseCtrl,
        AddToHeatCtrl,
        AddToVentilationCtrl,
    }

    /// <summary>
    /// What is added to a control group. The desk card passes Zones or
    /// DirectionsOrGroupControlChapters and UIHelpers filters by AddToZones or AddToDirections,
    /// so each pair is one value.
    /// </summary>
    public enum AddFromDeskControlGroupsFilters
    {
        AddToZones,
        AddToDirections,
        Zones = AddToZones,
        DirectionsOrGroupControlChapters = AddToDirections,
    }

    /// <summary>
    /// Панель раздела, в которую добавляются направления.
    /// </summary>
    public enum AddFromDeskChapterFilters
    {
        AddToDirections,
        AddToFlors,
        AddToTechFlors,
    }

    /// <summary>
    /// What is added to a direction. AddToDependencies adds zones, which AddFromDesk lists
    /// under None, so the two are one value.
    /// </summary>
    public enum AddFromDeskDirectionFilters
    {
        None,
        AddToControlNodes,
        AddToDependencies = None,
    }
}
