/*
 * A command item whose bare Omz numbers default to Control, holding three light options as codes.
 * SetType splits a comma list into the options by value range, and GetType joins the non-zero
 * codes back in Dimmer, Timing, Blinking order. For example, "20,1" sets Blinking to 20 and Dimmer
 * to 1, and GetType then returns "1,20".
 */
using System.Collections.Generic;

namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// Dimmer ("1", "2"), Timing ("11".."18") and Blinking ("20".."35") hold codes, "0" when off.
    /// The stored type lists the codes that are on, comma separated, or is "0".
    /// </summary>
    public class Light : CommandItem
    {
        public Light(string description) : base(description, OmzAddressTypes.Control)
        {
            Dimmer = Timing = Blinking = "0";
        }

        public string Dimmer { get; set; }

        public string Timing { get; set; }

        public string Blinking { get; set; }

        public void SetType(string type)
        {
            // Resetting first means any option missing from the list is turned off; a later code
            // in the same range replaces an earlier one.
            Dimmer = Timing = Blinking = "0";
            foreach (string code in type.Split(','))
            {
                int value = int.Parse(code);
                if (value >= 20)
                    Blinking = code;
                else if (value >= 11)
                    Timing = code;
                else if (value != 0)
                    Dimmer = code;
            }
        }

        public new string GetType()
        {
            var codes = new List<string>();
            foreach (string code in new[] { Dimmer, Timing, Blinking })
                if (code != "0")
                    codes.Add(code);
            return codes.Count == 0 ? "0" : string.Join(",", codes.ToArray());
        }
    }
}
