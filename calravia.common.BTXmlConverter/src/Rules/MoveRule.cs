/*
 * Moves the content of elements matching From to the path To in the output document. When To lies
 * under From, the text of each source is pushed down into a newly built chain of child elements.
 * Otherwise the content is copied to elements at To, and each source is emptied but left in place.
 * Mode limits only the nested branch to the first source.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    class MoveRule : BaseRule
    {
        internal string From { get; set; }

        internal string To { get; set; }

        private ConversionModes _mode = ConversionModes.Single;
        internal ConversionModes Mode { get { return _mode; } set { _mode = value; } }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] MoveRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] MoveRule not allowed to be applied");
                    return false;
                }

                var leavesFrom = outputPrjXml.XPathSelectElements(From);
                // No source match gives false and leaves the document unchanged.
                if (!leavesFrom.GetEnumerator().MoveNext())
                    return false;

                var leavesFromEnum = leavesFrom.GetEnumerator();

                // The trailing slash keeps From "A/B" and To "A/BC" apart; only a To such as
                // "A/B/C/D" counts as nested.
                if (To.StartsWith(From + "/"))
                {
                    #region Spostamento locale

                    while (leavesFromEnum.MoveNext())
                    {
                        // referenziamo il valore
                        var temp = new XElement("ref");
                        // temp gets only the trimmed text of the source, since ReplaceLeaf strips
                        // the descendant elements of a copy.
                        ReplaceLeaf(temp, leavesFromEnum.Current, true);

                        // Clears the source's text while keeping its child elements.
                        RemoveStringValue(leavesFromEnum.Current);
                        var dest = To.Replace(From + "/", string.Empty).Split('/');

                        var currEl = leavesFromEnum.Current;
                        // A new chain is always appended, even when an element of that name
                        // already exists. For <B>x<E/></B> and To "A/B/C/D" the result is
                        // <B><E/><C><D>x</D></C></B>.
                        foreach (var de in dest)
                        {
                            var newEl = new XElement(de);
                            currEl.Add(newEl);
                            currEl = newEl;
                        }
                        ReplaceLeaf(currEl, temp, false);

                        if (Mode == ConversionModes.Single)
                            break;
                    }

                    #endregion
                }
                else
                {
                    #region Spostamento tra Classi

                    // Only whether To matches anything decides between the two paths below.
                    var leavesTo = outputPrjXml.XPathSelectElement(To);

                    if (leavesTo == null)
                    {
                        // La root del documento di origine non esiste nel documento destinazione
                        while (leavesFromEnum.MoveNext())
                        {
                            // Each source becomes a new To element holding its text or its child
                            // elements, and is then emptied.
                            AddLeaf(outputPrjXml, To, leavesFromEnum.Current, ActionIfExists.AddNew);
                            ReplaceLeaf(leavesFromEnum.Current, string.Empty, false);
                        }
                    }
                    else
                    {
                        // La root del documento di origine  esiste nel documento di destinazione
                        var leavesToEnum = outputPrjXml.XPathSelectElements(To).GetEnumerator();
                        // Existing To matches take one source each, in order, with UpdateLeaf
                        // appending to them; unpaired sources are added as new To elements below.
                        while (leavesToEnum.MoveNext())
                        {
                            if (!leavesFromEnum.MoveNext())
                                break;
                            UpdateLeaf(leavesToEnum.Current, leavesFromEnum.Current);
                            ReplaceLeaf(leavesFromEnum.Current, string.Empty, false);
                        }

                        while (leavesFromEnum.MoveNext())
                        {
                            AddLeaf(outputPrjXml, To, leavesFromEnum.Current, ActionIfExists.AddNew);
                            ReplaceLeaf(leavesFromEnum.Current, string.Empty, false);
                        }
                    }
                    #endregion
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.MoveRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
