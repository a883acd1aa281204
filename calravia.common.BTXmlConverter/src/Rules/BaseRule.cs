using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.BTXmlConverter.Model.Controls;
using calravia.common.ResManager;
using calravia.common.utils;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Common base for conversion rules. Each subclass overrides only the DoConversion form it
    /// needs, and the others throw NotSupportedException.
    /// </summary>
    class BaseRule
    {
        internal enum PostConversionActions
        {
            Leave,
            Delete
        }

        /// <summary>
        /// DoNothing skips the add when the target path already exists. AddNew always creates a new
        /// element for the last path segment, even next to existing ones.
        /// </summary>
        internal enum ActionIfExists
        {
            DoNothing,
            AddNew
        }

        /// <summary>
        /// Single stops after the first matching element, and All processes every match.
        /// </summary>
        internal enum ConversionModes
        {
            Single,
            All,
            Value
        }

        /// <summary>
        /// Every control must pass for a rule to run. An empty list lets the rule always run.
        /// </summary>
        internal ConversionControls ConversionControls = new ConversionControls();

        internal virtual bool DoConversion(XDocument outputPrjXml)
        {
            throw new NotSupportedException();
        }

        internal virtual bool DoConversion(XDocument inputPrjXml, XDocument outputPrjXml, string outputFolder, List<BTFileInfo> outputFiles)
        {
            throw new NotSupportedException();
        }

        internal virtual bool DoConversion(XDocument outputPrjXml, BTResourceManager resManager)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// True when no control reports false, which includes the case of no controls at all.
        /// </summary>
        protected bool CheckIfCanBeApplied(XElement xml)
        {
            return !ConversionControls.Controls.Exists(cnt => cnt.Check(xml) == false);
        }

        protected bool CheckIfCanBeApplied(XDocument prjXml)
        {
            return !ConversionControls.Controls.Exists(cnt => cnt.Check(prjXml) == false);
        }

        /// <summary>
        /// Aggiunta di un laef (vuoto)
        /// </summary>
        /// <param name="element">xmlElement al quale aggiungere dei foglie</param>
        /// <param name="to">path in cui spostare i foglie</param>
        /// <param name="actionIfExists">azione da intraprendere se l'elemento da aggiungere esiste già</param>
        /// <returns>xElemento di riferimento</returns>
        internal XElement AddLeafInElement(XElement element, string to, ActionIfExists actionIfExists)
        {
            return AddLeafInElement(element, to, null, null, actionIfExists);
        }

        /// <summary>
        /// Aggiunta di un leaf
        /// </summary>
        /// <param name="element">xmlElement al quale aggiungere dei foglie</param>
        /// <param name="to">path in cui spostare i foglie</param>
        /// <param name="referenceLeafOrValue">xElemento di riferimento oppure stringa di valore</param>
        /// <param name="actionIfExists">azione da intraprendere se il foglio da aggiungere esiste già</param>
        /// <returns>xElemento di riferimento</returns>
        internal XElement AddLeafInElement(XElement element, string to, object referenceLeafOrValue, ActionIfExists actionIfExists)
        {
            return AddLeafInElement(element, to, referenceLeafOrValue, null, actionIfExists);
        }


        /// <summary>
        /// Aggiunta di un leaf
        /// </summary>
        /// <param name="element">xmlElement al quale aggiungere dei foglie</param>
        /// <param name="to">path in cui spostare i foglie</param>
        /// <param name="referenceLeafOrValue">xElemento di riferimento oppure stringa di valore</param>
        /// <param name="leafToCheck">foglio che deve esistere perché l'aggiunta avvenga</param>
        /// <param name="actionIfExists">azione da intraprendere se il foglio da aggiungere esiste già</param>
        /// <returns>xElemento di riferimento</returns>
        internal XElement AddLeafInElement(XElement element, string to, object referenceLeafOrValue, string leafToCheck, ActionIfExists actionIfExists)
        {
            try
            {
                // ---
                // Se l'elemento da aggiungere esiste già allora non aggiungere
                // ---
                if (element.XPathSelectElement(to) != null && actionIfExists == ActionIfExists.DoNothing)
                {
                    return null;
                }

                // ---
                // Se il validatore letterale è true e l'elemento da controllare non esiste allora non 
                // aggiungere l'elemento padre
                // ---
                if (leafToCheck != null && element.XPathSelectElement(leafToCheck) == null)
                {
                    return null;
                }

                // Each segment is checked by its cumulative path. For "A/B/C" at i = 2, path is
                // "A/B/C" and pathpre is "A/B".
                var leaves = to.Split('/');

                XElement retVal = null;

                for (var i = 0; i < leaves.Length; i++)
                {
                    var path = string.Empty;
                    var pathpre = string.Empty;
                    for (var j = 0; j <= i; j++)
                    {
                        path = path + (j > 0 ? "/" : "") + leaves[j];
                        if (j < i)
                        {
                            pathpre = pathpre + (j > 0 ? "/" : "") + leaves[j];
                        }
                    }

                    var xel = element.XPathSelectElement(path);
                    // Missing intermediate segments are created. Existing ones are reused, and
                    // only the last segment is duplicated under AddNew.
                    if (xel == null || (actionIfExists == ActionIfExists.AddNew && i == leaves.Length - 1))
                    {
                        retVal = new XElement(leaves[i]);

                        // Content goes only into the last segment. Intermediate elements are
                        // created empty.
                        if (referenceLeafOrValue != null && i == leaves.Length - 1)
                        {
                            if (referenceLeafOrValue is System.Xml.Linq.XElement)
                            {
                                // referenziazione di un elemento
                                if (!((XElement) referenceLeafOrValue).HasElements)
                                {
                                    retVal.Value = ((XElement) referenceLeafOrValue).Value;
                                }
                                else
                                {
                                    retVal.ReplaceAll(((XElement) referenceLeafOrValue).Elements());
                                }
                            }
                            else
                            {
                                // inserimento di una stringa direttamente con il valore
                                retVal.Value = (string) referenceLeafOrValue;
                            }
                        }

                        // Controllo se deve essere aggiunto come prima tag o come elemento annidato
                        if (string.IsNullOrEmpty(pathpre))
                        {
                            element.Add(retVal);
                        }
                        else
                        {
                            // When several elements match pathpre, the new element goes under the
                            // first one.
                            element.XPathSelectElement(pathpre).Add(retVal);
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                // Every failure while adding is reported as error code 8.
                throw new BTException((int)ErrorCodes.AddLeafError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }

        /// <summary>
        /// Aggiunta di un leaf (vuoto)
        /// </summary>
        /// <param name="outputPrjXml">xml sul quale aggiungere</param>
        /// <param name="to">path in cui spostare i foglie</param>
        /// <param name="actionIfExists">azione da intraprendere se il foglio da aggiungere esiste già</param>
        /// <returns>xElemento di riferimento</returns>
        internal XElement AddLeaf(XDocument outputPrjXml, string to, ActionIfExists actionIfExists)
        {
            return AddLeaf(outputPrjXml, to, null, null, actionIfExists);
        }

        /// <summary>
        /// Aggiunta di un leaf
        /// </summary>
        /// <param name="outputPrjXml">xml sul quale aggiungere</param>
        /// <param name="to">path in cui spostare i foglie</param>
        /// <param name="referenceLeafOrValue">xElemento di riferimento oppure stringa di valore</param>
        /// <param name="actionIfExists">azione da intraprendere se il foglio da aggiungere esiste già</param>
        /// <returns>xElemento di riferimento</returns>
        internal XElement AddLeaf(XDocument outputPrjXml, string to, object referenceLeafOrValue, ActionIfExists actionIfExists)
        {
            return AddLeaf(outputPrjXml, to, referenceLeafOrValue, null, actionIfExists);
        }

        /// <summary>
        /// Aggiunta di un leaf
        /// </summary>
        /// <param name="outputPrjXml">xml sul quale aggiungere</param>
        /// <param name="to">path in cui spostare i foglie</param>
        /// <param name="referenceLeafOrValue">xElemento di riferimento oppure stringa di valore</param>
        /// <param name="leafToCheck">foglio che deve esistere perché l'aggiunta avvenga</param>
        /// <param name="actionIfExists">azione da intraprendere se il foglio da aggiungere esiste già</param>
        /// <returns>xElemento di riferimento</returns>
        internal XElement AddLeaf(XDocument outputPrjXml, string to, object referenceLeafOrValue, string leafToCheck, ActionIfExists actionIfExists)
        {
            // Same steps as AddLeafInElement, but paths are evaluated from the document, so the
            // first segment names the root element.
            try
            {
                // ---
                // Se l'elemento da aggiungere esiste già allora non aggiungere
                // ---
                if (outputPrjXml.XPathSelectElement(to) != null && actionIfExists == ActionIfExists.DoNothing)
                {
                    return null;
                }

                // ---
                // Se il validatore letterale è true e l'elemento da controllare non esiste allora non 
                // aggiungere l'elemento padre
                // ---
                if (leafToCheck != null && outputPrjXml.XPathSelectElement(leafToCheck) == null)
                {
                    return null;
                }

                var leaves = to.Split('/');

                XElement retVal = null;

                for (var i = 0; i < leaves.Length; i++)
                {
                    var path = string.Empty;
                    var pathpre = string.Empty;
                    for (var j = 0; j <= i; j++)
                    {
                        path = path + (j > 0 ? "/" : "") + leaves[j];
                        if (j < i)
                        {
                            pathpre = pathpre + (j > 0 ? "/" : "") + leaves[j];
                        }
                    }

                    var xel = outputPrjXml.XPathSelectElement(path);
                    if (xel == null || (actionIfExists == ActionIfExists.AddNew && i == leaves.Length - 1))
                    {
                        retVal = new XElement(leaves[i]);

                        if (referenceLeafOrValue != null && i == leaves.Length - 1)
                        {
                            if (referenceLeafOrValue is System.Xml.Linq.XElement)
                            {
                                // referenziazione di un elemento
                                if (!((XElement)referenceLeafOrValue).HasElements)
                                {
                                    retVal.Value = ((XElement)referenceLeafOrValue).Value;
                                }
                                else
                                {
                                    retVal.ReplaceAll(((XElement)referenceLeafOrValue).Elements());
                                }
                            }
                            else
                            {
                                // inserimento di una stringa direttamente con il valore
                                retVal.Value = (string)referenceLeafOrValue;
                            }
                        }

                        // Controllo se deve essere aggiunto come prima tag o come elemento annidato
                        if (string.IsNullOrEmpty(pathpre))
                        {
                            // This works only while the document has no root yet, because an
                            // XDocument holds a single root element.
                            outputPrjXml.Add(retVal);
                        }
                        else
                        {
                            outputPrjXml.XPathSelectElement(pathpre).Add(retVal);
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.AddLeafError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }

        /// <summary>
        /// Rimozione di un foglio da un Xml
        /// </summary>
        /// <param name="outputPrjXml">xml nel quale cercare il foglio da rimuovere</param>
        /// <param name="path">path nell'xml del foglio da rimuovere</param>
        internal void RemoveLeaf(XDocument outputPrjXml, string path)
        {
            RemoveLeaf(outputPrjXml, path, null, ConversionModes.Single);
        }

        /// <summary>
        /// Rimozione di uno o dei fogli da un Xml
        /// </summary>
        /// <param name="outputPrjXml">xml nel quale cercare il foglio da rimuovere</param>
        /// <param name="path">path nell'xml del foglio da rimuovere</param>
        /// <param name="mode">modalità di rimozione del foglio</param>
        internal void RemoveLeaf(XDocument outputPrjXml, string path, ConversionModes mode)
        {
            RemoveLeaf(outputPrjXml, path, null, mode);
        }

        /// <summary>
        /// Rimozione di uno o dei fogli da un Xml
        /// </summary>
        /// <param name="outputPrjXml">xml nel quale cercare il foglio da rimuovere</param>
        /// <param name="path">path nell'xml del foglio da rimuovere</param>
        /// <param name="value">valore del foglio da verificare</param>
        /// <param name="mode">modalità di rimozione del foglio</param>
        internal void RemoveLeaf(XDocument outputPrjXml, string path, string value, ConversionModes mode)
        {
            // Removes matches of path in document order. Single removes the first match only, and
            // All removes every match.
            try
            {
                var leavesToRemove = outputPrjXml.XPathSelectElements(path).ToList();
                if (!leavesToRemove.GetEnumerator().MoveNext())
                    return;

                var leavesToRemoveEnum = leavesToRemove.GetEnumerator();
                while (leavesToRemoveEnum.MoveNext())
                {
                    // With a value given, removal stops at the first match whose text differs, and
                    // later matches are left even if their text is equal.
                    if (value != null && leavesToRemoveEnum.Current.Value != value)
                        return;

                    leavesToRemoveEnum.Current.Remove();

                    if (mode == ConversionModes.Single)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Every failure while removing is reported as error code 10.
                throw new BTException((int)ErrorCodes.RemoveLeafError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }

        /// <summary>
        /// Rimozione del valore di un foglio da un Xml
        /// </summary>
        /// <param name="leafToClean">xml nel quale cercare il foglio da rimuovere</param>
        internal XElement RemoveStringValue(XElement leafToClean)
        {
            // Drops the element's own text and puts its child elements back. Attributes stay,
            // because only nodes are replaced.
            var childrens = new XElement(leafToClean);

            IEnumerable<XElement> leavesSon = leafToClean.Elements(); // children di leafToClean
            childrens.ReplaceNodes(leavesSon); // metto in children i children di leafToClean

            leafToClean.RemoveNodes(); // tolgo il children
            leafToClean.SetValue(String.Empty); // tolgo il valore

            leafToClean.ReplaceNodes(childrens.Elements()); // reinserisco i children

            return leafToClean;
        }

        /// <summary>
        /// Sostituzione di un foglio
        /// </summary>
        /// <param name="leafToReplace">foglio da sostituire</param>
        /// <param name="referenceLeafOrValue">xElement con il riferimento o stringa di valore</param>
        /// <param name="takeOnlyString">se true prendi solo la stringa se false anche i tag netsted ma non i tag con solo stringa</param>
        internal XElement ReplaceLeaf(XElement leafToReplace, object referenceLeafOrValue, bool takeOnlyString)
        {
            if (referenceLeafOrValue is XElement)
            {
                // Works on a copy, so the removals below never touch the reference element.
                var refElement = new XElement((XElement)referenceLeafOrValue);

                if (takeOnlyString)
                {
                    // The enumerator is restarted after each removal because the descendant
                    // sequence is read lazily from the tree being changed. What remains is the
                    // direct text, so <a> x <b>y</b></a> gives "x".
                    var children = refElement.Descendants();
                    var nodesEnum = children.GetEnumerator();
                    while (nodesEnum.MoveNext())
                    {
                        nodesEnum.Current.Remove();
                        nodesEnum = children.GetEnumerator();
                    }
                    leafToReplace.Value = refElement.Value.Trim();
                }
                else
                {
                    // The choice follows the original reference. Complex content replaces all
                    // nodes, and simple content replaces children with its text.
                    if (((XElement)referenceLeafOrValue).HasElements)
                    {
                        // Inserimento di un elemento compelsso
                        leafToReplace.ReplaceNodes(refElement.Elements());
                    }
                    else
                    {
                        // Inserimento di un elemento semplice
                        leafToReplace.RemoveNodes(); // tolgo il children
                        leafToReplace.Value = refElement.Value;
                    }
                }
            }
            else
            {
                leafToReplace.RemoveNodes(); // tolgo il children
                leafToReplace.Value = (string)referenceLeafOrValue;
            }

            return leafToReplace;
        }

        /// <summary>
        /// Aggiornamento di un foglio
        /// </summary>
        /// <param name="leafToReplace">foglio da sostituire</param>
        /// <param name="referenceLeafOrValue">xElement con il riferimento o stringa di valore</param>
        internal XElement UpdateLeaf(XElement leafToReplace, object referenceLeafOrValue)
        {
            // Appends instead of replacing. Existing text is cleared only when the target has no
            // child elements, so <t>old</t> updated with <r>new</r> gives <t>new</t>.
            if (referenceLeafOrValue is XElement)
            {
                var refElement = new XElement((XElement)referenceLeafOrValue);

                if (!leafToReplace.HasElements)
                {
                    leafToReplace.RemoveNodes();
                }
                if (((XElement)referenceLeafOrValue).HasElements)
                {
                    // Inserimento di un elemento compelsso
                    leafToReplace.Add(refElement.Elements());
                }
                else
                {
                    // Inserimento di un elemento semplice
                    leafToReplace.Add(refElement.Value);
                }
            }
            else
            {
                // Any other value is added as content as it is, so a string becomes a text node
                // after the existing content.
                leafToReplace.Add(referenceLeafOrValue);
            }

            return leafToReplace;
        }

        /// <summary>
        /// Matches of path under xml: the first only in Single mode, else all. They are listed,
        /// so the caller may change the tree while going through them.
        /// </summary>
        protected List<XElement> SelectLeaves(XContainer xml, string path, ConversionModes mode)
        {
            var leaves = xml.XPathSelectElements(path);
            return (mode == ConversionModes.Single ? leaves.Take(1) : leaves).ToList();
        }

        /// <summary>
        /// AddLeaf on a document, AddLeafInElement on an element.
        /// </summary>
        protected XElement AddLeafIn(XContainer xml, string to, object referenceLeafOrValue, string leafToCheck, ActionIfExists actionIfExists)
        {
            return xml is XDocument
                ? AddLeaf((XDocument)xml, to, referenceLeafOrValue, leafToCheck, actionIfExists)
                : AddLeafInElement((XElement)xml, to, referenceLeafOrValue, leafToCheck, actionIfExists);
        }

        /// <summary>
        /// Puts the value into the first match of path, which is created when missing.
        /// </summary>
        protected XElement SetLeaf(XContainer xml, string path, object referenceLeafOrValue)
        {
            var leaf = xml.XPathSelectElement(path);
            return leaf != null
                ? ReplaceLeaf(leaf, referenceLeafOrValue, false)
                : AddLeafIn(xml, path, referenceLeafOrValue, null, ActionIfExists.AddNew);
        }
    }
}
