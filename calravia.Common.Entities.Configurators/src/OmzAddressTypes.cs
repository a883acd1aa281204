using System;

namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// Kinds of Omz address; a number may be used once per kind. A composite value lists the
    /// kinds tried in turn for a free number (TempControl tries Control, then Feedback).
    /// Thermostat numbers are the ones the Omz scenarios recall.
    /// </summary>
    [Flags]
    public enum OmzAddressTypes
    {
        Control = 1,
        Feedback = 2,
        TempControl = Control | Feedback,
        Automation = 4,
        Detector = 8,
        Thermostat = 16,
    }
}
