/*
 * Checks the exact JSON text that ResponseJsonParser builds for each kind of answer, decoded from
 * UTF-8. The tests cover how add calls grow earlier bytes, how null and default values are left
 * out, and how bytes of the wrong kind, or bytes that are not JSON, give an empty array. One test
 * writes the options file that the preset sections come from into the working directory before
 * building a preset.
 */
using System.IO;
using System.Text;
using Xunit;

namespace ResponseJsonParser.Tests {
    // ResponseJsonParser keeps the kind of the current answer in a static field that addStatus reads,
    // so its tests stay in this one class, whose tests xunit runs one at a time.
    public class ResponseJsonParserTests {
        private readonly ResponseJsonParser parser = new ResponseJsonParser();

        private static string Text(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        [Fact]
        public void FindingsHoldEachFindingInOrder()
        {
            var bytes = parser.GenerateProofreadResultString("2.1");
            // Keeps 2 of the three candidates, so c is dropped, and writes ignorekey 7.
            bytes = parser.addProofreadResultString(bytes, 1, 2, 3, 4, "typo", "spelling", 2, new[] { "a", "b", "c" }, 1, 7);
            // An ignore key of 0 leaves ignorekey out of the expected text, while the empty detail
            // is still written.
            bytes = parser.addProofreadResultString(bytes, 5, 6, 7, 8, "style", "", 0, new string[] { }, 2, 0);

            Assert.Equal("""{"version":"2.1","results":[""" +
                """{"candidates":["a","b"],"detail":"spelling","end":{"line":3,"pos":4},"ignorekey":7,"level":1,"reason":"typo","start":{"line":1,"pos":2}},""" +
                """{"candidates":[],"detail":"","end":{"line":7,"pos":8},"level":2,"reason":"style","start":{"line":5,"pos":6}}]}""", Text(bytes));
        }

        [Fact]
        public void VersionCarriesTheClientID()
        {
            Assert.Equal("""{"version":"2.1","params":{"cid":"abc"}}""", Text(parser.GenerateVersionResultString("2.1", "abc")));
        }

        [Fact]
        public void PresetNamesHoldEachPreset()
        {
            var bytes = parser.GeneratePresetResultString("2.1");
            bytes = parser.addPreset(bytes, 1, "Standard");
            bytes = parser.addPreset(bytes, 2, "Strict");

            Assert.Equal("""{"version":"2.1","presetData":[{"id":1,"label":"Standard"},{"id":2,"label":"Strict"}]}""", Text(bytes));
        }

        [Fact]
        public void PresetSectionsHoldTheEngineOptions()
        {
            // Columns, as the expected text bears out: option id, parent id (-1 for top level),
            // label, type, min, max, comma-separated select names, value and group name. Rows 3
            // and 4 have parent 2, so they nest under Digits. Select names get values 0 and 1 by
            // position. For boolean, value 1 and 0 become true and false. Boolean and enum rows
            // carry no min or max, and an empty group name gives no groupname.
            File.WriteAllText("JCCSCALL.options",
                "1\t-1\t漢字\tboolean\t0\t0\t\t1\tStyle\n" +
                "2\t-1\tDigits\tenum\t0\t0\tArabic,Kanji\t1\t\n" +
                "3\t2\tLength\tnumber\t10\t200\t\t80\t\n" +
                "4\t2\tWidth\tnumber\t1\t9\t\t5\t\n" +
                "5\t-1\tSpaces\tboolean\t0\t0\t\t0\t\n");
            var bytes = parser.GeneratePresetByIDResultString(3, "Custom", "2.1");
            // 5 takes all five rows and 1 takes only the first, so Extra holds just option 1.
            bytes = parser.addSection(bytes, "Main", 5);
            bytes = parser.addSection(bytes, "Extra", 1);

            Assert.Equal("""{"version":"2.1","presetData":{"id":3,"label":"Custom","sections":[{"label":"Main","options":[""" +
                """{"groupname":"Style","label":"漢字","optionid":1,"type":"boolean","value":true},""" +
                """{"label":"Digits","optionid":2,"options":[{"label":"Length","max":200,"min":10,"optionid":3,"type":"number","value":80},""" +
                """{"label":"Width","max":9,"min":1,"optionid":4,"type":"number","value":5}],"select":[""" +
                """{"name":"Arabic","value":0},{"name":"Kanji","value":1}],"type":"enum","value":1},""" +
                """{"label":"Spaces","optionid":5,"type":"boolean","value":false}]},""" +
                """{"label":"Extra","options":[{"groupname":"Style","label":"漢字","optionid":1,"type":"boolean","value":true}]}]}}""", Text(bytes));
        }

        [Fact]
        public void StatusAnswersAndAddStatusKeepTheAnswer()
        {
            Assert.Equal("""{"status":{"code":1,"reason":"bad","type":"error"},"version":"2.1"}""", Text(parser.GenerateResultString(1, "error", "bad", "2.1")));
            // A reason of a single space gives no reason key, while bad in the answer above is
            // kept.
            Assert.Equal("""{"status":{"code":2,"type":"error"},"version":"2.1"}""", Text(parser.GenerateErrorResultBytes(2, "error", " ", "2.1")));

            var bytes = parser.GenerateProofreadResultString("2.1");
            bytes = parser.addProofreadResultString(bytes, 1, 2, 3, 4, "typo", "", 0, new string[] { }, 1, 0);

            // addStatus puts status ahead of version, since members of the same level are ordered
            // by name.
            Assert.Equal("""{"status":{"code":0,"type":"success"},"version":"2.1","results":[""" +
                """{"candidates":[],"detail":"","end":{"line":3,"pos":4},"level":1,"reason":"typo","start":{"line":1,"pos":2}}]}""",
                Text(parser.addStatus(bytes, 0, "success", "")));
        }

        [Fact]
        public void BytesOfAnotherKindOrNotJsonGiveAnEmptyArray()
        {
            var findings = parser.GenerateProofreadResultString("2.1");
            var presets = parser.GeneratePresetResultString("2.1");

            // Findings bytes passed to a preset or section call, and preset bytes passed to a
            // findings call, give an empty array rather than an error.
            Assert.Empty(parser.addPreset(findings, 1, "Standard"));
            Assert.Empty(parser.addSection(findings, "Main", 0));
            Assert.Empty(parser.addProofreadResultString(presets, 1, 2, 3, 4, "typo", "", 0, new string[] { }, 1, 0));
            Assert.Empty(parser.addStatus(Encoding.UTF8.GetBytes("not json"), 0, "success", ""));
        }
    }
}
