/*
 * Declares the callback signatures used by the manager classes. The progress callbacks take an int
 * value, and the stop callback takes none. Tree selection passes a BTTreeNode. Project status,
 * file name and validity changes each pass their new value. Only WaitEventHandler is public; the
 * others are internal.
 */
using BTRes = calravia.WSConfig.Configurator.Resources.Languages;
using calravia.BTUtils.validation;
using calravia.WSConfig.Configurator.Nodes;

namespace calravia.WSConfig.Configurator.Managers
{
	internal delegate void SafeUpdateTreeview();
	internal delegate void StartProgressEventHandler(int value);
	internal delegate void ReportProgressEventHandler(int value);
	internal delegate void StopProgressEventHandler();
	internal delegate void TreeViewAfterSelectedEventHandler(BTTreeNode node);
    internal delegate void XMLModifiedEventHandler();
   
    public delegate void WaitEventHandler(object source, object args);

	/// <summary>
	/// ProjectStatus is a flags enum, so one argument can carry combined states such as Saved
	/// together with Modified.
	/// </summary>
	internal delegate void ProjectFileStatusChangedEventHandler(
		ProjectStatus projectStatus);
	internal delegate void ProjectFileNameChangedEventHandler(
		string fileName);
    internal delegate void PrjValidityRecalculatedEventHandler(
        NodeListStatus nodeListStatus);




}
