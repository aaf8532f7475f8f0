/*
 * Integration tests for Comm that need socat on the path. Each test gets its own temporary
 * directory with two linked pseudo-terminal links and a small sketch file. The tests check the
 * text lines Comm writes for each call and the error strings Open returns. Dispose stops socat and
 * removes the directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using LT8277.HAL;
using Xunit;

namespace LT8277.Tests
{
    /// <summary>
    /// Drives Comm over a linked pair of pseudo-terminals made by socat: the program opens one
    /// end, the test reads the other.
    /// </summary>
    public class CommTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("lt8277").FullName;
        private readonly Process _socat;
        private readonly string _sketch;

        public CommTests()
        {
            _socat = Process.Start("socat", $"pty,raw,echo=0,link={_dir}/program pty,raw,echo=0,link={_dir}/board");
            // Polls up to 100 times at 50 ms, about 5 s, until socat has created both links; if
            // they never appear, the loop still ends and the test fails later.
            for (var i = 0; i < 100 && !(File.Exists($"{_dir}/program") && File.Exists($"{_dir}/board")); i++)
                Thread.Sleep(50);
            _sketch = Path.Combine(_dir, "sketch.hex");
            // Two valid Intel HEX records, a one-byte data record and the end-of-file record,
            // whose bytes each sum to zero modulo 256.
            File.WriteAllText(_sketch, ":0100000000FF\n:00000001FF\n");
        }

        public void Dispose()
        {
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Open_send_and_close_write_the_protocol_lines()
        {
            using var board = new SerialPort($"{_dir}/board", 115200) { ReadTimeout = 5000 };
            board.Open();
            var comm = new Comm();

            Assert.Equal("", comm.Open($"{_dir}/program", 115200, _sketch));
            Assert.True(comm.IsOpened);

            comm.Send(0x4287);
            // Each line is command;value;argument in decimal; 0x4287 is 17031.
            Assert.Equal("1;17031;0", board.ReadLine());
            comm.SetRepeatPeriod(0x4287, 20);
            Assert.Equal("2;17031;20", board.ReadLine());
            comm.SetPinVoltageSelection(3);
            Assert.Equal("3;3;0", board.ReadLine());

            comm.Close();
            Assert.False(comm.IsOpened);
        }

        [Fact]
        public void Open_reports_a_missing_sketch_or_port()
        {
            var comm = new Comm();

            Assert.NotEmpty(comm.Open($"{_dir}/program", 115200, Path.Combine(_dir, "missing.hex")));
            Assert.False(comm.IsOpened);

            Assert.NotEmpty(comm.Open($"{_dir}/no-such-port", 115200, _sketch));
            Assert.False(comm.IsOpened);
        }
    }
}
