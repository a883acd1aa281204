/*
 * Collapses numbered sibling elements into elements at To, and by default deletes the originals
 * afterwards. The names of those siblings follow the last segment of From, with a number in place
 * of "{0}". DoConversion first checks the rule's controls, then finds the numbered children under
 * the parent of From and copies each one's content to To. Without a Counter all copies merge into
 * one To element. With a Counter each source gets its own To element, tagged with an attribute
 * holding the number read back from the source's name through RemoveElemFromName.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.BTValidator;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    class DeNumerateRule : BaseRule
    {
        /// <summary>
        /// Parent path plus a name pattern holding "{0}" where the number stands.
        /// </summary>
        internal string From { get; set; }

        /// <summary>
        /// Destination path; AddLeaf creates any missing elements along it.
        /// </summary>
        internal string To { get; set; }

        /// <summary>
        /// Name of the attribute that receives each source's number; null or empty selects the
        /// merging branch.
        /// </summary>
        internal string Counter { get; set; }

        private PostConversionActions _delete = PostConversionActions.Delete;
        /// <summary>
        /// Defaults to Delete, so the numbered sources are removed unless set to Leave.
        /// </summary>
        internal PostConversionActions Delete { get { return _delete; } set { _delete = value; } }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] DeNumerateRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] DeNumerateRule not allowed to be applied");
                    return false;
                }

                // From ends in a name pattern with "{0}" for the number. For example,
                // "Root/Items/Item{0}" gives leafPattern "Item{0}", regEx "^Item([0-9][0-9]*)", path
                // "Root/Items" and rem ["Item"].
                var pathSegments = From.Split('/');
                string leafPattern = From.Split('/')[pathSegments.Length - 1];
                string regEx = "^" + leafPattern.Replace("{0}", "([0-9][0-9]*)");
                string path = From.Replace('/' + leafPattern, "");
                string[] rem = leafPattern.Split(new[] { "{0}" }, StringSplitOptions.RemoveEmptyEntries);

                // Only the direct children of path are numbered elements, as the removal below expects.
                var leaves = outputPrjXml.XPathSelectElement(path).Elements().Where(el => Validator.CheckRegex(el.Name.ToString(), regEx));
                // No numbered children gives false with the document unchanged; a parent path that
                // matches nothing fails on the Elements call and is rethrown as a BTException
                // below.
                if (!leaves.GetEnumerator().MoveNext())
                    return false;

                var leavesEnum = leaves.GetEnumerator();

                if (string.IsNullOrEmpty(Counter))
                {
                    // a counter is not required
                    while (leavesEnum.MoveNext())
                    {
                        // Each source merges into the one To element: UpdateLeaf first clears a To
                        // element that has no child elements, then appends the source's children
                        // or text. So Item1 "a" and Item2 "b" leave To holding "b", while sources
                        // with children accumulate all of them.
                        if (outputPrjXml.XPathSelectElement(To) == null)
                            AddLeaf(outputPrjXml, To, leavesEnum.Current, ActionIfExists.DoNothing);
                        else
                            UpdateLeaf(outputPrjXml.XPathSelectElement(To), leavesEnum.Current);
                    }
                }
                else
                {
                    // a counter is required
                    if (outputPrjXml.XPathSelectElement(To) == null)
                    {
                        // la root del documento di destinazione non esiste
                        while (leavesEnum.MoveNext())
                        {
                            // AddNew creates a new last segment for every source but reuses the
                            // ancestors built on the first pass, so three sources give three
                            // sibling To elements. For Item12 with rem ["Item"],
                            // RemoveElemFromName yields "12" and the attribute becomes 12.
                            var addedElem = AddLeaf(outputPrjXml, To, leavesEnum.Current, ActionIfExists.AddNew);
                            if (addedElem != null)
                            {
                                int count;
                                if (Int32.TryParse(RemoveElemFromName(leavesEnum.Current.Name.ToString(), rem), out count))
                                {
                                    addedElem.SetAttributeValue(Counter, count);
                                }
                                addedElem.SetAttributeValue(Counter, count);
                            }
                        }
                    }
                    else
                    {
                        // la root del documento di destinazione esiste
                        var leavesToEnum = outputPrjXml.XPathSelectElements(To).GetEnumerator();
                        // Existing To matches are filled in order, one source each; with two To
                        // elements and three sources, both are updated and the loop below adds the
                        // third.
                        while (leavesToEnum.MoveNext())
                        {
                            if (!leavesEnum.MoveNext())
                                break;
                            XElement updatedLeaf = UpdateLeaf(leavesToEnum.Current, leavesEnum.Current);
                            if (updatedLeaf != null)
                            {
                                int count;
                                if (Int32.TryParse(RemoveElemFromName(leavesEnum.Current.Name.ToString(), rem), out count))
                                {
                                    updatedLeaf.SetAttributeValue(Counter, count);
                                }
                                updatedLeaf.SetAttributeValue(Counter, count);
                            }
                        }

                        // Continues the same source enumerator, so only sources not paired above
                        // are added.
                        while (leavesEnum.MoveNext())
                        {
                            var addedElem = AddLeaf(outputPrjXml, To, leavesEnum.Current, ActionIfExists.AddNew);
                            if (addedElem != null)
                            {
                                int count;
                                if (Int32.TryParse(RemoveElemFromName(leavesEnum.Current.Name.ToString(), rem), out count))
                                {
                                    addedElem.SetAttributeValue(Counter, count);
                                }
                                addedElem.SetAttributeValue(Counter, count);
                            }
                        }
                    }
                }

                if (Delete == PostConversionActions.Delete)
                {
                    // leaves is a lazy query over the parent's children, so it is restarted after
                    // each removal instead of being walked while the tree changes; the loop ends
                    // once no numbered child is left.
                    leavesEnum = leaves.GetEnumerator();
                    while (leavesEnum.MoveNext())
                    {
                        // RemoveLeaf in Single mode drops the first child with that name.
                        RemoveLeaf(outputPrjXml, string.Format("{0}/{1}", path, leavesEnum.Current.Name));
                        leavesEnum = leaves.GetEnumerator();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.DeNumerateRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }

        /// <summary>
        /// Strips every occurrence of each literal part of the pattern; with "Item{0}Old",
        /// "Item3Old" becomes "3".
        /// </summary>
        private static string RemoveElemFromName(string name, string[] elems)
        {
            foreach (var el in elems)
            {
                name = name.Replace(el, string.Empty);
            }
            return name;
        }
    }
}
