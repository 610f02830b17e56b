/*
 * Checks the helper code directly: colour conversions, the saved name-value store, XML round trips
 * of the dictionary type, and button and direction reading from scripted input frames. The store
 * test starts a run first so the defaults are loaded. The input tests drive Utilities through
 * InputLine.SetFrame and one PadState that carries what was held from call to call, so the order
 * of the checks is part of what they test.
 */
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TalmeLix;
using Xunit;
using static Orbital.Tests.GameRun;

namespace Orbital.Tests
{
    /// <summary>
    /// Utilities, DataCollector and SerializableDictionary.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void ColoursConvertAndClamp()
        {
            Color c = Color.Black;
            Utilities.BuildColor(1f, 0.5f, 0f, 1f, ref c);
            Assert.Equal(0xFFFF7F00u, c.PackedValue);
            Assert.Equal(0xFFFF007Fu, Utilities.Vec3ToColor(new Vector3(1.5f, -1f, 0.5f)).PackedValue);
            // Alpha 7 does not reach the vector, and 128 maps to 128/255.
            Vector3 v = Utilities.ColorToVec3(new Color(128, 0, 255, 7));
            Assert.Equal(128f / 255f, v.X);
            Assert.Equal(0f, v.Y);
            Assert.Equal(1f, v.Z);
        }

        [Fact]
        public void DataReadsMissingNamesAsEmptyIncrementsOnlyKnownNamesAndSurvivesASave()
        {
            Begin();
            Run();
            DataCollector data = DataCollector.Get();
            // A name the store has never held reads as 0, false and the empty string, and
            // Increment leaves it unset, as the next check shows.
            Assert.Equal(0, data.GetInt("Nothing"));
            Assert.False(data.GetBool("Nothing"));
            Assert.Equal("", data.GetString("Nothing"));
            data.Increment("Nothing");
            Assert.Equal(0, data.GetInt("Nothing"));
            // PuckCount starts at its default of 2, so one increment gives 3.
            data.Increment("PuckCount");
            Assert.Equal(3, data.GetInt("PuckCount"));

            data.SetValue("Name", "Orbit");
            // LoadContent rereads the file just saved, so the incremented count, the new name and
            // the untouched BlurOn default all come back.
            Assert.True(data.SaveData());
            data.LoadContent();
            Assert.Equal(3, data.GetInt("PuckCount"));
            Assert.True(data.GetBool("BlurOn"));
            Assert.Equal("Orbit", data.GetString("Name"));
        }

        [Fact]
        public void SerializableDictionaryWritesXmlAndReadsItBack()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            SerializableDictionary<string, int> written = new SerializableDictionary<string, int>();
            written["one"] = 1;
            written["two"] = 2;
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, written);
            // Spaces and line breaks are stripped so the match does not depend on the serializer's
            // indentation.
            Assert.Contains("<item><key><string>one</string></key>", xml.ToString().Replace("\n", "").Replace(" ", ""));
            SerializableDictionary<string, int> read = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(written, read);

            xml = new StringWriter();
            // An empty dictionary must survive the round trip too.
            serializer.Serialize(xml, new SerializableDictionary<string, int>());
            Assert.Empty((SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(xml.ToString())));
        }

        [Fact]
        public void ButtonsReportOnlyNewPressesOfTheChosenPads()
        {
            Utilities.PadState state = new Utilities.PadState();
            state.Reset();
            bool a, b, x, y;
            // After Reset, a button already held on the first frame is not a new press; it has to
            // be released and pressed again.
            InputLine.SetFrame("A");
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            Assert.False(a);
            InputLine.SetFrame("");
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            InputLine.SetFrame("Pad3.A");
            // Pad3 is not read for index 1, and that call leaves the shared state such that index
            // 0 still sees A as new; the call after that sees it as held.
            Utilities.CheckButtons(1, out a, out b, out x, out y, ref state);
            Assert.False(a);
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            Assert.True(a);
            Utilities.CheckButtons(0, out a, out b, out x, out y, ref state);
            Assert.False(a);
        }

        [Fact]
        public void AHeldDirectionStepsAtOnceThenEveryFifthFrame()
        {
            Utilities.PadState state = new Utilities.PadState();
            state.Reset();
            bool left, right, up, down;
            string steps = "";
            InputLine.SetFrame("Pad2.DPadDown");
            // Eleven frames of one held direction give steps on frames 1, 6 and 11.
            for (int i = 0; i < 11; ++i)
            {
                Utilities.CheckDirections(0, out left, out right, out up, out down, ref state);
                steps += down ? "D" : (up || left || right ? "?" : ".");
            }
            Assert.Equal("D....D....D", steps);

            InputLine.SetFrame("");
            Utilities.CheckDirections(0, out left, out right, out up, out down, ref state);
            // One released frame lets the keyboard Up step at once.
            InputLine.SetFrame("Up");
            Utilities.CheckDirections(0, out left, out right, out up, out down, ref state);
            Assert.True(up);
        }
    }
}
