/*
 * Tests the XML converter by writing a fixed document and a rules file into a new temporary
 * folder, running Init, Control and then Convert, and reading conf.xml back. Most expected
 * documents are Doc with a few text replacements, so each case states only what its rule changes.
 * One test reaches two non-public members of a rule class through reflection. Another checks that
 * a rules file lacking what a rule needs throws BTException with the parser-error code.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using calravia.common.Exceptions;
using calravia.common.ResManager;
using Xunit;

namespace calravia.tests
{
    public class BTXmlConverterTests
    {
        /// <summary>
        /// The starting document. b holds semicolon-separated values for the split case. ls holds
        /// numbered leaves l1 and l2, and a nested l9 under g, for the de-numerate cases.
        /// </summary>
        private const string Doc = "<configuratore><ver_xml>1.0</ver_xml><a>x</a><b>y;z;w</b><zs><z><id>1</id></z><z><id>2</id></z></zs>"
            + "<ls><l1>p</l1><g><l9>q</l9></g><l2>r</l2></ls></configuratore>";

        /// <summary>Runs the converter as ProjectXMLManager does, on conf.xml and conversion.xml in a new folder, and returns the folder.</summary>
        private static string Run(string conversion)
        {
            // A random name gives each call its own folder, so no run sees another run's conf.xml
            // or extracted files.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "conf.xml"), Doc);
            // Only the inner part of the rules file varies, so callers pass what goes inside the
            // conversion root.
            File.WriteAllText(Path.Combine(folder, "conversion.xml"), "<conversion>" + conversion + "</conversion>");
            var converter = new calravia.common.BTXmlConverter.BTXmlConverter();
            // With TextID set, the add case expects valueID 'txt' to be written into the document
            // as the text "txt".
            converter.Init(Path.Combine(folder, "conf.xml"), folder, Path.Combine(folder, "conversion.xml"),
                new BTResourceManager("none", typeof(BTXmlConverterTests).Assembly) { TextID = true });
            // Convert runs only when Control returns true. A failing top-level control leaves
            // conf.xml exactly as it was written here.
            if (converter.Control())
                converter.Convert();
            return folder;
        }

        private static string Conf(string folder)
        {
            // DisableFormatting writes the root with no indentation, so the result can be compared
            // character for character with Doc and its edited copies.
            return XDocument.Load(Path.Combine(folder, "conf.xml")).Root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>Each action, as the document with the given pairs of (old, new) text replaced.</summary>
        [Theory]
        [InlineData("<rule action='add'><leaf valueID='txt'>configuratore/n/m</leaf><leaf value='no'>configuratore/a</leaf></rule>",
            "</configuratore>", "<n><m>txt</m></n></configuratore>")]
        [InlineData("<rule action='add'><leaves mode='branch' path='configuratore/zs/z'><controls><control test='differ' leaf='id' value='2'/></controls><leaf value='on'>s</leaf></leaves></rule>",
            "<id>1</id>", "<id>1</id><s>on</s>")]
        [InlineData("<rule action='update'><leaf value='0' mode='all'>configuratore/zs/z/id</leaf></rule>",
            "<id>1</id>", "<id>0</id>", "<id>2</id>", "<id>0</id>")]
        [InlineData("<rule action='delete'><leaf mode='all'>configuratore/zs/z</leaf><leaf value='other'>configuratore/a</leaf></rule>",
            "<zs><z><id>1</id></z><z><id>2</id></z></zs>", "<zs />")]
        [InlineData("<rule action='concat'><from delete='Delete'>configuratore/a</from><from delete='Leave'>configuratore/b</from><to>configuratore/ab</to><separator>-</separator></rule>",
            "<a>x</a>", "", "</configuratore>", "<ab>x-y;z;w</ab></configuratore>")]
        [InlineData("<rule action='split'><from delete='Delete'>configuratore/b</from><to>configuratore/s</to><to counter='n' base='1'>configuratore/t/u</to><separator>;</separator></rule>",
            "<b>y;z;w</b>", "", "</configuratore>", "<s>y</s><t><u n=\"1\">z</u><u n=\"2\">w</u></t></configuratore>")]
        [InlineData("<rule action='map'><from delete='Leave' mode='all'>configuratore/zs/z/id</from><to>configuratore/zs/z/id</to><mapping><value from='1' to='one'/><else to='many'/></mapping></rule>",
            "<id>1</id>", "<id>one</id>", "<id>2</id>", "<id>many</id>")]
        [InlineData("<rule action='rename'><from mode='all'>configuratore/zs/z</from><to>zone</to></rule>",
            "<z><id>1</id></z><z><id>2</id></z>", "<zone><id>1</id></zone><zone><id>2</id></zone>")]
        [InlineData("<rule action='count'><from delete='Delete'>configuratore/zs/z</from><to>configuratore/zs/n</to></rule>",
            "<z><id>1</id></z><z><id>2</id></z>", "<n>2</n>")]
        [InlineData("<rule action='enumerate'><from delete='Delete'>configuratore/zs/z</from><to base='1'>configuratore/zs/z{0}</to></rule>",
            "<z><id>1</id></z><z><id>2</id></z>", "<z1><id>1</id></z1><z2><id>2</id></z2>")]
        [InlineData("<rule action='de-numerate'><from delete='Delete'>configuratore/ls/l{0}</from><to counter='n'>configuratore/ls/l</to></rule>",
            "<l1>p</l1><g><l9>q</l9></g><l2>r</l2>", "<g><l9>q</l9></g><l n=\"1\">p</l><l n=\"2\">r</l>")]
        [InlineData("<rule action='de-numerate'><from delete='Delete'>configuratore/ls/g/l{0}</from><to counter='n'>configuratore/zs/z</to></rule>",
            "<z><id>1</id></z>", "<z n=\"9\"><id>1</id>q</z>", "<g><l9>q</l9></g>", "<g />")]
        [InlineData("<rule action='copy'><from delete='Leave'>configuratore/a</from></rule><rule action='unknown'/>",
            "</configuratore>", "<a>x</a></configuratore>")]
        [InlineData("<rule action='move'><from>configuratore/zs</from><to>configuratore/zsx/m</to></rule>",
            "<zs><z><id>1</id></z><z><id>2</id></z></zs>", "<zs></zs>", "</configuratore>", "<zsx><m><z><id>1</id></z><z><id>2</id></z></m></zsx></configuratore>")]
        [InlineData("<rule action='move'><from>configuratore/zs</from><to>configuratore/ls</to></rule>",
            "<zs><z><id>1</id></z><z><id>2</id></z></zs>", "<zs></zs>", "<l2>r</l2>", "<l2>r</l2><z><id>1</id></z><z><id>2</id></z>")]
        [InlineData("<rule action='move'><from>configuratore/zs</from><to>configuratore/zs/q</to></rule>",
            "</z></zs>", "</z><q></q></zs>")]
        [InlineData("<rule action='move'><from>configuratore/a</from><to>configuratore/ls/*</to></rule>",
            "<a>x</a>", "<a></a>", "<l1>p</l1>", "<l1>x</l1>")]
        public void EachActionGivesItsDocument(string rules, params string[] edits)
        {
            // The expected strings keep LINQ to XML's difference between an element with no
            // content, written "<zs />", and one whose content is empty text, written "<zs></zs>".
            string expected = Doc;
            // Edits come in pairs: old text at even index, new text at the odd index after it,
            // applied in order. For the update case, "<id>1</id>" becomes "<id>0</id>", and then
            // "<id>2</id>" becomes "<id>0</id>". Replace changes every occurrence, so each old
            // text must be unique in Doc or in what the earlier pairs made.
            for (int i = 0; i < edits.Length; i += 2)
                expected = expected.Replace(edits[i], edits[i + 1]);
            Assert.Equal(expected, Conf(Run("<rules>" + rules + "</rules>")));
        }

        /// <summary>A reference of more than one level, added or put in place of a leaf, keeps its shape.</summary>
        [Fact]
        public void NestedReferenceIsCopiedOnce()
        {
            // BaseRule is built with its parameterless constructor. Its helpers are reached by
            // reflection because they are non-public.
            object rule = Activator.CreateInstance(typeof(calravia.common.BTXmlConverter.BTXmlConverter).Assembly.GetType("calravia.common.BTXmlConverter.Model.Rules.BaseRule"));
            // AddLeafInElement has more than one overload, so the one with four parameters is
            // picked.
            MethodInfo add = rule.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).First(m => m.Name == "AddLeafInElement" && m.GetParameters().Length == 4);
            // The reference has two levels, g then z, so the test shows that g itself is not
            // copied while its child branch is, exactly once.
            XElement root = new XElement("r"), leaf = new XElement("m", "old"), reference = XElement.Parse("<g><z><id>1</id></z></g>");
            // The last argument is the enum member with value 1, whatever the parameter's enum
            // type is. The branch under g ends up under the new leaf n.
            add.Invoke(rule, new[] { root, "n", reference, Enum.ToObject(add.GetParameters()[3].ParameterType, 1) });
            Assert.Equal("<r><n><z><id>1</id></z></n></r>", root.ToString(SaveOptions.DisableFormatting));
            // ReplaceLeaf puts the reference's branch in place of the leaf's text "old". The leaf
            // keeps its own name m.
            rule.GetType().GetMethod("ReplaceLeaf", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(rule, new object[] { leaf, reference, false });
            Assert.Equal("<m><z><id>1</id></z></m>", leaf.ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void ControlsDecideWhatRuns()
        {
            // A project not older than the rules' version stays as it was.
            string folder = Run("<controls><control test='minor_ver' leaf='configuratore/ver_xml' value='1.0'/></controls>"
                + "<rules><rule action='delete'><leaf>configuratore/a</leaf></rule></rules>");
            // The raw file text is compared, not a reparsed document. ver_xml 1.0 against a
            // control value of 1.0 must leave the file exactly as Run wrote it.
            Assert.Equal(Doc, File.ReadAllText(Path.Combine(folder, "conf.xml")));
            // A rule whose own control fails is skipped alone.
            folder = Run("<controls><control test='minor_ver' leaf='configuratore/ver_xml' value='2.0'/></controls><rules>"
                + "<rule action='delete'><controls><control test='exist' leaf='configuratore/none'/></controls><leaf>configuratore/a</leaf></rule>"
                + "<rule action='delete'><leaf>configuratore/b</leaf></rule></rules>");
            // The first rule's exist control on the absent configuratore/none fails, so a stays.
            // The second rule still runs and removes b.
            Assert.Equal(Doc.Replace("<b>y;z;w</b>", ""), Conf(folder));
        }

        [Fact]
        public void CustomExtractWritesTheBranchToItsOwnFile()
        {
            // The extract type writes the zs branch to zones.xml in the folder given to Init.
            // Because delete is 'Delete', the branch is also removed from conf.xml.
            string folder = Run("<rules><rule action='custom'><type name='extract'><from delete='Delete'>configuratore/zs</from><to>zones.xml</to></type></rule></rules>");
            Assert.Equal("<zs><z><id>1</id></z><z><id>2</id></z></zs>", XDocument.Load(Path.Combine(folder, "zones.xml")).Root.ToString(SaveOptions.DisableFormatting));
            Assert.Equal(Doc.Replace("<zs><z><id>1</id></z><z><id>2</id></z></zs>", ""), Conf(folder));
        }

        [Fact]
        public void ARuleMissingWhatItNeedsIsAParserError()
        {
            // The map rule has a from but no to or mapping. The exception surfaces out of Run.
            var ex = Assert.Throws<BTException>(() => Run("<rules><rule action='map'><from>configuratore/a</from></rule></rules>"));
            // ErrorCode is an int, so the enum member is cast for the comparison.
            Assert.Equal((int)calravia.common.BTXmlConverter.ErrorCodes.ConversionRulesParserError, ex.ErrorCode);
        }
    }
}
