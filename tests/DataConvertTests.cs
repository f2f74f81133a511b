/*
 * Checks the hex text helpers for pipe messages: single values convert both ways, with or without
 * the 0x prefix, and bracketed event lines split into an event type and one or two parameters.
 */
using System;
using DataConvert.Generic;
using Xunit;

namespace Tests
{
    public class DataConvertTests
    {
        [Fact]
        public void HexTextOfPipeMessages()
        {
            Assert.Equal("0x0A", MyDataConvert.IntToHexString(10));
            Assert.Equal("0xFF", MyDataConvert.IntToHexString(255));
            Assert.Equal(26, MyDataConvert.HexStringToInt("0x1A"));
            Assert.Equal(26, MyDataConvert.HexStringToInt("1A"));

            int eventType;
            int param1;
            int param2;
            Assert.True(MyDataConvert.Paser_2Param_EventValue_HexStringToInt("[0x01]   [0x1A]   [0xFF]", out eventType, out param1, out param2));
            Assert.Equal(new int[] { 1, 26, 255 }, new int[] { eventType, param1, param2 });
            Assert.True(MyDataConvert.Paser_1Param_EventValue_HexStringToInt("[0x01]   [0x1A]   [0xFF]", out eventType, out param1));
            Assert.Equal(new int[] { 1, 26 }, new int[] { eventType, param1 });

            // A line with only two bracketed values has no second parameter, so the two-parameter
            // parser throws ArgumentOutOfRangeException instead of returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => MyDataConvert.Paser_2Param_EventValue_HexStringToInt("[0x01]   [0x1A]", out eventType, out param1, out param2));
            Assert.Throws<FormatException>(() => MyDataConvert.HexStringToInt("0xZZ"));
        }
    }
}
