/*
 * Declares two parameterless notification delegates, one public and one internal.
 */
namespace calravia.WSConfig.Configurator.Project
{
    public delegate void ProjectModifiedEventHandler();
    internal delegate void ProjectZonesPopulatedEventHandler();
   
}
