namespace calravia.BtESUWizard.internationalization
{
    /// <summary>A form or step that sets its texts from the string table.</summary>
    public interface LocalizedObj
    {
        void Localize();
    }
}

namespace Logging
{
}
