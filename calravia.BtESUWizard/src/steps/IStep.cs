namespace calravia.BtESUWizard.steps
{
    public enum Step
    {
        Ethernet,
        DataTransfer
    }

    /// <summary>A page of the wizard, run by the StepManager.</summary>
    public interface IStep
    {
        Step GetStepName();

        bool IsFirst();

        bool SetFirst(bool isFirst);

        bool IsLast();

        /// <summary>Checks the page's input and stores it in WizardParameter.</summary>
        bool Validate();

        void Initialize();

        void UnInit();
    }

    /// <summary>A device found on the network, shown in the address combo.</summary>
    public class UPNPItem
    {
        public UPNPItem(string friendlyName, string mac, string ip)
        {
            FriendlyName = friendlyName;
            Mac = mac;
            IpAddress = ip;
        }

        public string FriendlyName { get; private set; }

        public string Mac { get; private set; }

        public string IpAddress { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2})", FriendlyName, IpAddress, Mac);
        }
    }
}
