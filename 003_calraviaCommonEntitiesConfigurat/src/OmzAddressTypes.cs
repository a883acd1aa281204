using System;

namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// Kinds of Omz address; each number may be used once per kind. Composite values list the
    /// kinds tried in turn when looking for a free number (Control first for TempControl).
    /// </summary>
    [Flags]
    public enum OmzAddressTypes
    {
        Control = 1,
        Feedback = 2,
        TempControl = Control | Feedback,
        Automation = 4,
        Detector = 8,
        Scenario = 16,
    }
}
