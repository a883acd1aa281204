using System;

namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// An Omz temperature-control device: OmzType is Control or Feedback, ObjectType the kind of
    /// plant, stored as its number.
    /// </summary>
    public class TempControl : CommandItem
    {
        public TempControl(string description) : base(description, OmzAddressTypes.Control)
        {
        }

        public OmzTempControlTypes ObjectType { get; set; }

        public void SetObjectType(string objectType)
        {
            ObjectType = (OmzTempControlTypes)Enum.Parse(typeof(OmzTempControlTypes), objectType);
        }

        public string GetObjectType()
        {
            return ((int)ObjectType).ToString();
        }
    }
}
