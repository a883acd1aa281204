using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using calravia.common.BTXmlConverter.Model.Rules;
using calravia.common.BTXmlConverter.Utilities;
using calravia.common.Exceptions;
using calravia.common.ResManager;
using calravia.common.utils;

namespace calravia.common.BTXmlConverter
{
    /// <summary>
    /// Converts a project XML of an earlier version. Init loads the project and the rules file,
    /// Control checks the rules file's own controls on the project, Convert applies the rules in
    /// order and writes the result over the project file's name in the output folder.
    /// </summary>
    public class BTXmlConverter
    {
        private XDocument _inputPrjXml;
        private XDocument _rulesXml;
        private string _outputPath;
        private string _outputFolder;
        private BTResourceManager _resManager;
        private readonly List<BTFileInfo> _outputFiles = new List<BTFileInfo>();

        public void Init(string sourceXmlPath, string outputFolder, string rulesXmlPath, BTResourceManager resManager)
        {
            try
            {
                _inputPrjXml = XDocument.Load(sourceXmlPath);
                _rulesXml = XDocument.Load(rulesXmlPath);
                _outputFolder = outputFolder;
                _outputPath = Path.Combine(outputFolder, Path.GetFileName(sourceXmlPath));
                _resManager = resManager;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.InitError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }

        /// <summary>
        /// True when the project passes the controls of the rules file, that is when it needs this conversion.
        /// </summary>
        public bool Control()
        {
            try
            {
                return RuleAndControlParser.ParseConversionControls(_rulesXml.Root).Check(_inputPrjXml);
            }
            catch (Exception ex)
            {
                if (ex is BTException)
                    throw;
                throw new BTException((int)ErrorCodes.ControlError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }

        /// <summary>
        /// Each rule runs on the document the rules before it left. True when any rule applied.
        /// </summary>
        public bool Convert()
        {
            try
            {
                var outputPrjXml = new XDocument(_inputPrjXml);
                var converted = false;
                foreach (BaseRule rule in RuleAndControlParser.ParseConversionRules(_rulesXml).Rules)
                {
                    if (rule is AddRule)
                        converted |= rule.DoConversion(outputPrjXml, _resManager);
                    else if (rule is CustomRule)
                        converted |= rule.DoConversion(_inputPrjXml, outputPrjXml, _outputFolder, _outputFiles);
                    else
                        converted |= rule.DoConversion(outputPrjXml);
                }
                outputPrjXml.Save(_outputPath);
                return converted;
            }
            catch (Exception ex)
            {
                if (ex is BTException)
                    throw;
                throw new BTException((int)ErrorCodes.ConvertError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
