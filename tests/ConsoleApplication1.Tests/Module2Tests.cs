/*
 * Unit tests of Module2's config reading and parameter parsing, with no network. Each test writes
 * its own config.ini into a fresh temporary folder, points Module2.appPath there and sets
 * SetQuality directly, because Module2's state is static and shared. Param mimics a server answer:
 * 73 holds the ticket, 10 the base address, 11 the stream name and 20 whether the channel has a
 * high-quality stream.
 */
using System;
using System.IO;
using Xunit;

// Module2's members are static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConsoleApplication1.Tests
{
    public class Module2Tests
    {
        private const string Param = "0=1&73=TICKET&10=rtmp://host/app&11=live&20=1&8=5";

        // Points getINI at a config.ini of the test's own
        private static void Config(string text)
        {
            // The trailing separator lets dir + "config.ini" name the file, and appPath gets the
            // same form.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "config.ini", text);
            Module2.appPath = dir;
        }

        [Fact]
        public void GetIniFindsKeyWhateverItsCaseSkipsCommentsAndMissesMissingKey()
        {
            Config("#Debug=1\nquality=HI\n");
            // The key is found even though the file writes it as "quality".
            Assert.Equal("HI", Module2.getINI("Quality"));
            // A line starting with # is skipped even when the key asked for includes the #.
            Assert.Equal("[NOT FOUND]", Module2.getINI("#Debug"));
            Assert.Equal("[NOT FOUND]", Module2.getINI("Debug"));
        }

        [Fact]
        public void HighQualityStreamTakesHiAddressAndBuffer()
        {
            Config("HIQBufferSize=3\nLowQBufferSize=2\n");
            Module2.SetQuality = "HI";
            Assert.Equal("TICKET", Module2.get_ticket(Param));
            Assert.Equal("rtmp://host/app/liveHI", Module2.get_rtmp(Param));
            // HIQBufferSize=3 is multiplied by 1000.
            Assert.Equal(3000, Module2.BufferSize);
        }

        [Theory]
        [InlineData("HI", "0")]
        [InlineData("LOW", "1")]
        public void OtherStreamsTakeLiveAndLowBuffer(string quality, string channelHasHi)
        {
            Config("HIQBufferSize=3\nLowQBufferSize=2\n");
            Module2.SetQuality = quality;
            // HI asked for on a channel with 20=0, or LOW on any channel, gives the plain stream,
            // and LowQBufferSize=2 gives 2000.
            Assert.Equal("rtmp://host/app/live", Module2.get_rtmp(Param.Replace("&20=1", "&20=" + channelHasHi)));
            Assert.Equal(2000, Module2.BufferSize);
        }

        [Fact]
        public void MissingBufferKeyIsConnectionError()
        {
            Config("HIQBufferSize=3\n");
            Module2.SetQuality = "LOW";
            // LOW needs LowQBufferSize; without it, get_rtmp returns this error text instead of an
            // address.
            Assert.Equal("Connection Error", Module2.get_rtmp(Param));
        }
    }
}
