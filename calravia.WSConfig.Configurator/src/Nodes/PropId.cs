namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Property ids of the answering machine page. They stay clear of the panel ids (index 0..9,
    /// plus 128, 256 or 512) and of the ids 11 and 13 of its list cases.
    /// </summary>
    internal enum PropId
    {
        amModel = 20,
        auxiliaryActivation,
        auxiliaryActivationEnabling,
        auxiliaryActivation_auxiliaryActivation,
        auxiliaryActivation_auxiliaryActivationAddress,
        presentationMessage,
        presentationMessage_message,
        numberOfPhotos,
        numberOfPhotos_nPhotos,
        emailSendingSettings,
        emailSendingSettings_emailForwardingOnEthernet,
        entrancePanels
    }
}
