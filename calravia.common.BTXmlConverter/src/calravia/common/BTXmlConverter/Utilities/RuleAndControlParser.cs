/*
 * Builds a ConversionRules set of typed rule objects from an XML rules document, each rule
 * carrying the conversion controls that gate it. ParseConversionRules walks every <rule> element
 * and picks a rule class from its action attribute. It fills that rule from child elements such as
 * <from>, <to>, <leaves>, <mapping>, <separator> and <type>. It calls ParseConversionControls for
 * the rule's own controls and, in branch mode, again for the controls nested in the branch
 * element. Missing required elements or attributes, and enum or integer text that does not parse,
 * raise exceptions inside the try blocks, and both methods turn any non-BTException into a
 * BTException with the ConversionRulesParserError code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.BTXmlConverter.Model.Rules;
using calravia.common.BTXmlConverter.Model.Controls;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Utilities
{
    /// <summary>
    /// Parser of the conversion rules and conversion controls
    /// </summary>
    class RuleAndControlParser
    {
        /// <summary>
        /// Parses the conversion controls tree
        /// </summary>
        /// <param name="controlsXml">The &lt;controls&gt; parent element.</param>
        /// <returns></returns>
        internal static ConversionControls ParseConversionControls(XElement controlsXml)
        {
            ConversionControls controls = new ConversionControls();
            try
            {
                // A null element yields an empty control set rather than an error.
                if (controlsXml == null)
                {
                    return controls;
                }
                // The path is relative to the given element, so for a rule it reads only <control>
                // children of a direct <controls> child. Controls nested under <leaves> or <from>
                // are not picked up by the rule-level call and are parsed by a separate call in
                // branch mode. Example: <rule><controls><control test="exist"
                // leaf="a/b"/></controls></rule> yields one ExistControl for a/b.
                IEnumerable<XElement> controlList = controlsXml.XPathSelectElements("controls/control");

                BaseControl control = null;
                foreach (var controlElem in controlList)
                {
                    // The not attribute is passed on as text and defaults to "0" when absent; how
                    // it is read is up to the control classes.
                    string controlNot = "0";
                    if (controlElem.Attribute("not") != null)
                    {
                        controlNot = controlElem.Attribute("not").Value;
                    }
                    // Casting a missing test attribute to string gives null, which falls to the
                    // default branch. Matching is case-sensitive, so "Exist" is skipped as well.
                    switch ((string)controlElem.Attribute("test"))
                    {
                        case "exist":
                            // Exist is the only test that needs no value attribute. A missing leaf
                            // attribute makes .Value throw NullReferenceException, which the catch
                            // below turns into a BTException.
                            control = new ExistControl(controlElem.Attribute("leaf").Value, controlNot);
                            break;
                        case "equal":
                            // This test and every test below it read both leaf and value. Either
                            // one missing aborts the whole parse, not just this control.
                            control = new EqualControl(controlElem.Attribute("leaf").Value, controlElem.Attribute("value").Value, controlNot);
                            break;
                        case "differ":
                            control = new DifferControl(controlElem.Attribute("leaf").Value, controlElem.Attribute("value").Value, controlNot);
                            break;
                        case "minor":
                            control = new MinorControl(controlElem.Attribute("leaf").Value, controlElem.Attribute("value").Value, controlNot);
                            break;
                        case "major":
                            control = new MajorControl(controlElem.Attribute("leaf").Value, controlElem.Attribute("value").Value, controlNot);
                            break;
                        case "minor_ver":
                            control = new MinorVerControl(controlElem.Attribute("leaf").Value, controlElem.Attribute("value").Value, controlNot);
                            break;
                        case "major_ver":
                            control = new MajorVerControl(controlElem.Attribute("leaf").Value, controlElem.Attribute("value").Value, controlNot);
                            break;
                        default:
                            // An unknown or missing test adds no control.
                            continue;
                    }
                    if (control != null)
                    {
                        controls.AddControl(control);
                    }
                }
                return controls;
            } 
            catch (Exception ex)
            {
                // A BTException raised inside keeps its own code and is not wrapped a second time.
                if (ex is BTException)
                    throw;

                // Any other failure becomes a BTException with the parser error code, with the
                // original message and stack trace embedded as text. One bad control discards the
                // whole set, so no partial control list is returned.
                throw new BTException((int)ErrorCodes.ConversionRulesParserError,
                    string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), 
                    typeof(ErrorCodes));
            }
        }

        /// <summary>
        /// Parses the conversion rules tree
        /// </summary>
        /// <param name="rulesXml">The &lt;rules&gt; xml-document.</param>
        /// <returns></returns>
        internal static ConversionRules ParseConversionRules(XDocument rulesXml)
        {
            ConversionRules rules = new ConversionRules();
            try
            {
                // Descendants finds <rule> elements at any depth under the root, in document
                // order, not only direct children. A null document or a document without a root
                // throws here and is reported as a parser error.
                IEnumerable<XElement> ruleList = from el in rulesXml.Root.Descendants("rule") select el;
                // Every handled action assigns a new rule before AddRule, and unknown actions skip
                // AddRule, so a value never carries over from an earlier element.
                BaseRule rule = null;
                foreach (XElement rElem in ruleList)
                {
                    // The action attribute selects the rule class by exact, case-sensitive match.
                    // A missing action casts to null and falls to the default branch.
                    switch ((string)rElem.Attribute("action"))
                    {
                        case "add":
                            {
                                //Check if branch conversion
                                bool isBranch = false;
                                rule = new AddRule();
                                // Rule-level controls come only from the rule's direct <controls>
                                // child.
                                rule.ConversionControls = ParseConversionControls(rElem);
                                // Branch mode needs a <leaves> child whose mode attribute is
                                // exactly "branch". Any other mode, or no <leaves> element at all,
                                // takes the flat path below.
                                if (rElem.Element("leaves") != null
                                    && rElem.Element("leaves").Attribute("mode") != null
                                    && rElem.Element("leaves").Attribute("mode").Value == "branch")
                                {
                                    isBranch = true;
                                }
                                // In branch mode the controls nested in <leaves> become
                                // BranchConversionControls, and the required path attribute of
                                // <leaves> becomes BranchValue. Only <leaf> elements under
                                // <leaves> are read.
                                if (isBranch)
                                {
                                    (rule as AddRule).BranchConversionControls = ParseConversionControls(rElem.Element("leaves"));
                                    (rule as AddRule).BranchValue = rElem.Element("leaves").Attribute("path").Value;
                                    //Get child leaves
                                    foreach (var nodeElem in rElem.Element("leaves").Descendants("leaf"))
                                    {
                                        // Leaf takes XElement.Value, the concatenated text of the
                                        // element and all its descendants. The value, exists and
                                        // valueID attributes are optional and stay unset when
                                        // absent.
                                        RuleLeaf leaf = new RuleLeaf();
                                        leaf.Leaf = nodeElem.Value;
                                        if (nodeElem.Attribute("value") != null)
                                        {
                                            leaf.Value = nodeElem.Attribute("value").Value;
                                        }
                                        if (nodeElem.Attribute("exists") != null)
                                        {
                                            leaf.Exists = nodeElem.Attribute("exists").Value;
                                        }
                                        if (nodeElem.Attribute("valueID") != null)
                                        {
                                            leaf.ValueId = nodeElem.Attribute("valueID").Value;
                                        }
                                        (rule as AddRule).AddLeaf(leaf);
                                    }
                                    // This break leaves the switch and skips the flat loop below;
                                    // control still reaches AddRule after the switch.
                                    break;
                                }
                                //Get child leaves
                                foreach (var nodeElem in rElem.Descendants("leaf"))
                                {
                                    // In flat mode every <leaf> anywhere under the rule is read,
                                    // including leaves inside a <leaves> element whose mode is not
                                    // "branch".
                                    RuleLeaf leaf = new RuleLeaf();
                                    leaf.Leaf = nodeElem.Value;
                                    if (nodeElem.Attribute("value") != null)
                                    {
                                        leaf.Value = nodeElem.Attribute("value").Value;
                                    }
                                    if (nodeElem.Attribute("exists") != null)
                                    {
                                        leaf.Exists = nodeElem.Attribute("exists").Value;
                                    }
                                    if (nodeElem.Attribute("valueID") != null)
                                    {
                                        leaf.ValueId = nodeElem.Attribute("valueID").Value;
                                    }
                                    (rule as AddRule).AddLeaf(leaf);
                                }
                            }
                            break;
                        case "update":
                            {
                                //Check if branch conversion
                                bool isBranch = false;
                                rule = new UpdateRule();
                                rule.ConversionControls = ParseConversionControls(rElem);
                                if (rElem.Element("leaves") != null
                                    && rElem.Element("leaves").Attribute("mode") != null
                                    && rElem.Element("leaves").Attribute("mode").Value == "branch")
                                {
                                    isBranch = true;
                                }
                                if (isBranch)
                                {
                                    (rule as UpdateRule).BranchConversionControls = ParseConversionControls(rElem.Element("leaves"));
                                    (rule as UpdateRule).BranchValue = rElem.Element("leaves").Attribute("path").Value;
                                    //Get child leaves
                                    foreach (var nodeElem in rElem.Element("leaves").Descendants("leaf"))
                                    {
                                        // Branch-mode update leaves read only the value attribute,
                                        // so exists, valueID and mode on these leaves are ignored.
                                        RuleLeaf leaf = new RuleLeaf();
                                        leaf.Leaf = nodeElem.Value;
                                        if (nodeElem.Attribute("value") != null)
                                        {
                                            leaf.Value = nodeElem.Attribute("value").Value;
                                        }
                                        (rule as UpdateRule).AddLeaf(leaf);
                                    }
                                    break;
                                }
                                //Get child leaves
                                foreach (var nodeElem in rElem.Descendants("leaf"))
                                {
                                    RuleLeaf leaf = new RuleLeaf();
                                    leaf.Leaf = nodeElem.Value;
                                    if (nodeElem.Attribute("value") != null)
                                    {
                                        leaf.Value = nodeElem.Attribute("value").Value;
                                    }
                                    // Flat-mode update leaves may carry a mode, parsed
                                    // case-insensitively against ConversionModes. Enum.Parse also
                                    // accepts numeric text, and a name outside the enum throws
                                    // ArgumentException, which fails the whole parse.
                                    if (nodeElem.Attribute("mode") != null)
                                    {
                                        leaf.Mode = (BaseRule.ConversionModes)Enum.Parse(typeof(BaseRule.ConversionModes),
                                            nodeElem.Attribute("mode").Value, true);
                                    }
                                    (rule as UpdateRule).AddLeaf(leaf);
                                }
                            }
                            break;
                        case "delete":
                            // Delete rules have no branch mode. Each <leaf> anywhere under the
                            // rule gives one leaf with an optional value and mode.
                            rule = new DeleteRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            //Get child leaves
                            foreach (var nodeElem in rElem.Descendants("leaf"))
                            {
                                RuleLeaf leaf = new RuleLeaf();
                                leaf.Leaf = nodeElem.Value;
                                if (nodeElem.Attribute("value") != null)
                                {
                                    leaf.Value = nodeElem.Attribute("value").Value;
                                }
                                if (nodeElem.Attribute("mode") != null)
                                {
                                    leaf.Mode = (BaseRule.ConversionModes)Enum.Parse(typeof(BaseRule.ConversionModes),
                                        nodeElem.Attribute("mode").Value, true);
                                }
                                (rule as DeleteRule).AddLeaf(leaf);
                            }
                            break;
                        case "map":
                            // Map requires <from>, <to>, <mapping> and a delete attribute on
                            // <from>. Delete uses the case-sensitive Enum.Parse overload, so it
                            // must match a PostConversionActions name exactly, while the optional
                            // mode is matched case-insensitively.
                            rule = new MapRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            (rule as MapRule).From = rElem.Element("from").Value;
                            (rule as MapRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(typeof(BaseRule.PostConversionActions), rElem.Element("from").Attribute("delete").Value);
                            (rule as MapRule).To = rElem.Element("to").Value;
                            if (rElem.Element("from").Attribute("mode") != null)
                            {
                                (rule as MapRule).Mode = (BaseRule.ConversionModes)Enum.Parse(typeof(BaseRule.ConversionModes), rElem.Element("from").Attribute("mode").Value, true);
                            }
                            //Add mapping elements
                            IEnumerable<XElement> mappingElements = rElem.Element("mapping").Descendants("value");
                            // Each <value> under <mapping> adds one from/to pair in document order
                            // and needs both attributes; for example <value from="1" to="A"/> adds
                            // the pair 1 to A. An optional <else> supplies ElseValue from its own
                            // to attribute.
                            foreach (var mapEl in mappingElements)
                            {
                                (rule as MapRule).AddMapping(mapEl.Attribute("from").Value, mapEl.Attribute("to").Value);
                            }
                            //Check if <else> element is present
                            if (rElem.Element("mapping").Element("else") != null)
                            {
                                (rule as MapRule).ElseValue = rElem.Element("mapping").Element("else").Attribute("to").Value;
                            }
                            break;
                        case "rename":
                            // Rename reads from, to and an optional mode but no delete attribute,
                            // so a <from> without delete is accepted here.
                            rule = new RenameRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            if (rElem.Element("from").Attribute("mode") != null)
                            {
                                (rule as RenameRule).Mode = (BaseRule.ConversionModes)Enum.Parse(typeof(BaseRule.ConversionModes), rElem.Element("from").Attribute("mode").Value, true);
                            }
                            (rule as RenameRule).From = rElem.Element("from").Value;
                            (rule as RenameRule).To = rElem.Element("to").Value;
                            break;
                        case "count":
                            // Count requires <from> with a case-sensitive delete attribute, and
                            // <to>. It reads no mode.
                            rule = new CountRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            (rule as CountRule).From = rElem.Element("from").Value;
                            (rule as CountRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                typeof(BaseRule.PostConversionActions), rElem.Element("from").Attribute("delete").Value);
                            (rule as CountRule).To = rElem.Element("to").Value;
                            break;
                        case "enumerate":
                            // Enumerate adds optional counter and base attributes on <to>. Base
                            // goes through int.Parse, so non-integer text such as "one" throws
                            // FormatException and is reported as a parser error.
                            rule = new EnumerateRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            (rule as EnumerateRule).From = rElem.Element("from").Value;
                            (rule as EnumerateRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                typeof(BaseRule.PostConversionActions), rElem.Element("from").Attribute("delete").Value);
                            (rule as EnumerateRule).To = rElem.Element("to").Value;
                            //Check if counter attribute exists
                            if (rElem.Element("to").Attribute("counter") != null)
                            {
                                (rule as EnumerateRule).Counter = rElem.Element("to").Attribute("counter").Value;
                            }
                            //Check if base attribute exists
                            if (rElem.Element("to").Attribute("base") != null)
                            {
                                (rule as EnumerateRule).Base = int.Parse(rElem.Element("to").Attribute("base").Value);
                            }
                            break;
                        case "de-numerate":
                            // This follows the enumerate branch except that no base attribute is
                            // read.
                            rule = new DeNumerateRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            (rule as DeNumerateRule).From = rElem.Element("from").Value;
                            (rule as DeNumerateRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                typeof(BaseRule.PostConversionActions), rElem.Element("from").Attribute("delete").Value);
                            (rule as DeNumerateRule).To = rElem.Element("to").Value;
                            //Check if counter attribute exists
                            if (rElem.Element("to").Attribute("counter") != null)
                            {
                                (rule as DeNumerateRule).Counter = rElem.Element("to").Attribute("counter").Value;
                            }
                            break;
                        case "copy":
                            // Copy is the only rule here whose <to> is optional: without it, To
                            // repeats From. For example, <from delete=...>a/b</from> alone gives
                            // From and To both equal to a/b, while delete stays required.
                            rule = new CopyRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            (rule as CopyRule).From = rElem.Element("from").Value;
                            if (rElem.Element("from").Attribute("mode") != null)
                            {
                                (rule as CopyRule).Mode = (BaseRule.ConversionModes)Enum.Parse(typeof(BaseRule.ConversionModes),
                                    rElem.Element("from").Attribute("mode").Value, true);
                            }
                            (rule as CopyRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                typeof(BaseRule.PostConversionActions), rElem.Element("from").Attribute("delete").Value);
                            (rule as CopyRule).To = rElem.Element("to") == null ? (rule as CopyRule).From : rElem.Element("to").Value;
                            break;
                        case "concat":
                            {
                                //Check if branch conversion
                                bool isBranch = false;
                                // Concat requires <to> and <separator> children in both modes. If
                                // either is missing, the parse throws after the leaves have been
                                // read.
                                rule = new ConcatRule();
                                rule.ConversionControls = ParseConversionControls(rElem);
                                // Branch mode is decided by the first <from> child's mode
                                // attribute being exactly "branch". A missing <from> already
                                // throws at this lookup.
                                if (rElem.Element("from").Attribute("mode") != null
                                    && rElem.Element("from").Attribute("mode").Value == "branch")
                                {
                                    isBranch = true;
                                }
                                // In branch mode the <leaf> elements inside <from> become leaves,
                                // each needing its own delete attribute. The controls inside
                                // <from> become the branch controls, and its required path
                                // attribute becomes BranchValue.
                                if (isBranch)
                                {
                                    (rule as ConcatRule).BranchConversionControls = ParseConversionControls(rElem.Element("from"));
                                    (rule as ConcatRule).BranchValue = rElem.Element("from").Attribute("path").Value;
                                    //Get child leaves
                                    foreach (var nodeElem in rElem.Element("from").Descendants("leaf"))
                                    {
                                        RuleLeaf leaf = new RuleLeaf();
                                        leaf.Leaf = nodeElem.Value;
                                        leaf.Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                            typeof(BaseRule.PostConversionActions), nodeElem.Attribute("delete").Value);
                                        (rule as ConcatRule).AddLeaf(leaf);
                                    }
                                }
                                else
                                {
                                    //Get child leaves
                                    foreach (var nodeElem in rElem.Descendants("from"))
                                    {
                                        // In flat mode each <from> anywhere under the rule is one
                                        // leaf, in document order, with required delete and
                                        // optional mode. For example, two <from> elements with
                                        // texts a and b give leaves a then b.
                                        RuleLeaf leaf = new RuleLeaf();
                                        leaf.Leaf = nodeElem.Value;
                                        leaf.Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                            typeof(BaseRule.PostConversionActions), nodeElem.Attribute("delete").Value);
                                        (rule as ConcatRule).AddLeaf(leaf);
                                        if (nodeElem.Attribute("mode") != null)
                                        {
                                            leaf.Mode = (BaseRule.ConversionModes)Enum.Parse(
                                                typeof(BaseRule.ConversionModes), nodeElem.Attribute("mode").Value, true);
                                        }
                                    }
                                }
                                (rule as ConcatRule).To = rElem.Element("to").Value;
                                (rule as ConcatRule).Separator = rElem.Element("separator").Value;
                            }
                            break;
                        case "split":
                            {
                                //Check if branch conversion
                                bool isBranch = false;
                                // Split, like concat, uses the first <from> child's exact "branch"
                                // mode to choose branch handling, and requires a <separator> child
                                // in both modes.
                                rule = new SplitRule();
                                rule.ConversionControls = ParseConversionControls(rElem);
                                if (rElem.Element("from").Attribute("mode") != null
                                    && rElem.Element("from").Attribute("mode").Value == "branch")
                                {
                                    isBranch = true;
                                }
                                // In branch mode From and Delete come from the first <leaf> inside
                                // <from>, not from the text of <from> itself. BranchValue comes
                                // from the path attribute of <from>.
                                if (isBranch)
                                {
                                    (rule as SplitRule).BranchConversionControls = ParseConversionControls(rElem.Element("from"));
                                    (rule as SplitRule).BranchValue = rElem.Element("from").Attribute("path").Value;
                                    (rule as SplitRule).From = rElem.Element("from").Element("leaf").Value;
                                    (rule as SplitRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                        typeof(BaseRule.PostConversionActions), rElem.Element("from").Element("leaf").Attribute("delete").Value);
                                }
                                else
                                {
                                    rule.ConversionControls = ParseConversionControls(rElem);
                                    (rule as SplitRule).From = rElem.Element("from").Value;
                                    // Flat mode takes From from the text of <from>, an optional
                                    // case-insensitive mode, and a required delete attribute.
                                    if (rElem.Element("from").Attribute("mode") != null)
                                    {
                                        (rule as SplitRule).Mode = (BaseRule.ConversionModes)Enum.Parse(typeof(BaseRule.ConversionModes),
                                            rElem.Element("from").Attribute("mode").Value, true);
                                    }
                                    (rule as SplitRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                        typeof(BaseRule.PostConversionActions), rElem.Element("from").Attribute("delete").Value);
                                }
                                //Get child leaves
                                foreach (var nodeElem in rElem.Descendants("to"))
                                {
                                    // Every <to> anywhere under the rule becomes one target leaf
                                    // in document order, so three <to> elements give three leaves.
                                    // Each may have a counter and an integer base, and a base that
                                    // does not parse fails the whole parse.
                                    RuleLeaf leaf = new RuleLeaf();
                                    leaf.Leaf = nodeElem.Value;
                                    (rule as SplitRule).AddLeaf(leaf);
                                    if (nodeElem.Attribute("counter") != null)
                                    {
                                        leaf.Counter = nodeElem.Attribute("counter").Value;
                                    }
                                    if (nodeElem.Attribute("base") != null)
                                    {
                                        leaf.Base = int.Parse(nodeElem.Attribute("base").Value);
                                    }
                                }
                                (rule as SplitRule).Separator = rElem.Element("separator").Value;
                            }
                            break;
                        case "move":
                            // Move reads from, to and an optional mode, with no delete attribute.
                            rule = new MoveRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            (rule as MoveRule).From = rElem.Element("from").Value;
                            if (rElem.Element("from").Attribute("mode") != null)
                            {
                                (rule as MoveRule).Mode = (BaseRule.ConversionModes)Enum.Parse(
                                    typeof(BaseRule.ConversionModes), rElem.Element("from").Attribute("mode").Value, true);
                            }
                            (rule as MoveRule).To = rElem.Element("to").Value;
                            break;
                        case "custom":
                            // Custom rules keep their fields under a required <type> element. The
                            // name attribute is required, id is optional and parsed as an integer,
                            // and <from> and <to> are optional. When <from> is present, its delete
                            // attribute is required.
                            rule = new CustomRule();
                            rule.ConversionControls = ParseConversionControls(rElem);
                            (rule as CustomRule).Name = rElem.Element("type").Attribute("name").Value;
                            if (rElem.Element("type").Attribute("id") != null)
                            {
                                (rule as CustomRule).Id = int.Parse(rElem.Element("type").Attribute("id").Value);
                            }
                            if (rElem.Element("type").Element("from") != null)
                            {
                                (rule as CustomRule).From = rElem.Element("type").Element("from").Value;
                                if (rElem.Element("type").Element("from").Attribute("mode") != null)
                                {
                                    (rule as CustomRule).Mode = (BaseRule.ConversionModes)Enum.Parse(typeof(BaseRule.ConversionModes), rElem.Element("type").Element("from").Attribute("mode").Value, true);
                                }
                                (rule as CustomRule).Delete = (BaseRule.PostConversionActions)Enum.Parse(
                                    typeof(BaseRule.PostConversionActions), rElem.Element("type").Element("from").Attribute("delete").Value);
                            }
                            if (rElem.Element("type").Element("to") != null)
                            {
                                (rule as CustomRule).To = rElem.Element("type").Element("to").Value;
                            }
                            break;
                        default:
                            // An unknown or missing action adds no rule.
                            continue;
                    }
                    // Each <rule> element with a known action adds one rule to the set, in document order.
                    rules.AddRule(rule);
                }
                // The set is returned even when no rule matched, so a root with no usable <rule>
                // elements yields an empty ConversionRules.
                return rules;
            } 
            catch (Exception ex)
            {
                // Errors already wrapped by ParseConversionControls arrive here as BTException and
                // pass through unchanged, so a bad control is never wrapped twice.
                if (ex is BTException)
                    throw;

                // Any other failure in any rule discards the whole set, so callers never receive a
                // partial rule list, only this coded exception carrying the original message and
                // stack trace as text.
                throw new BTException((int)ErrorCodes.ConversionRulesParserError,
                    string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), 
                    typeof(ErrorCodes));
            }
        }
    }
}
