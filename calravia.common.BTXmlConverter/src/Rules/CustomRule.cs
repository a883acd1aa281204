/*
 * Rule whose work is chosen by Name. The only name handled here is "extract"; any other name logs
 * a message and reports no conversion. Unlike the other rules it receives the input project, the
 * output project, the output folder and the list of files produced. This lets it read the project
 * as it was read in and write files next to the output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using calravia.common.utils;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Conversions done by code, chosen by Name.
    /// </summary>
    class CustomRule : BaseRule
    {
        internal string Name { get; set; }

        internal int Id { get; set; }

        internal string From { get; set; }

        internal string To { get; set; }

        private ConversionModes _mode = ConversionModes.Single;
        internal ConversionModes Mode { get { return _mode; } set { _mode = value; } }

        internal PostConversionActions Delete { get; set; }

        internal override bool DoConversion(XDocument inputPrjXml, XDocument outputPrjXml, string outputFolder, List<BTFileInfo> outputFiles)
        {
            try
            {
                Console.WriteLine("[Convert] CustomRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] CustomRule not allowed to be applied");
                    return false;
                }

                switch (Name)
                {
                    case "extract":
                        // Each From of the project as it was read goes to a file of its own in the
                        // output folder, named by To ("{0}" takes its position).
                        var leaves = SelectLeaves(inputPrjXml, From, Mode);
                        for (var i = 0; i < leaves.Count; i++)
                        {
                            // Positions start at 0 in selection order: with To "page{0}.xml" the
                            // first two elements go to page0.xml and page1.xml.
                            var name = string.Format(To, i);
                            new XDocument(leaves[i]).Save(Path.Combine(outputFolder, name));
                            // Each written file is recorded in outputFiles with its folder and
                            // name.
                            outputFiles.Add(new BTFileInfo(outputFolder, name, null, false));
                        }
                        // The deletion selects again in the output project, because the extracted
                        // elements came from the input project.
                        if (Delete == PostConversionActions.Delete)
                            SelectLeaves(outputPrjXml, From, Mode).ForEach(leaf => leaf.Remove());
                        // True when at least one file was written.
                        return leaves.Count > 0;
                }
                // Reached only by a name without a case above.
                Console.WriteLine("[Convert] CustomRule " + Name + " unknown");
                return false;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.CustomRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
