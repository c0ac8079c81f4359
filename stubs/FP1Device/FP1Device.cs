// Stand-in for the BrireLia FP1 device (an Arduino Nano) on a serial port: it answers the control
// panel's line protocol, and acts as the board's STK500v1 bootloader for avrdude, keeping the
// flash it is sent in memory. Start: dotnet run --project stubs/FP1Device -- <port>
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace Stubs
{
    public class FP1Device
    {
        public String Name { get; set; } = "BrireLia FP1 1.0";
        public byte[] Flash { get; } = new byte[32 * 1024];
        // The fields of the last SET PRESET: brightness, flap position, heater mode.
        public String[] Preset { get; private set; }
        // The values that GET gives and SET stores: 7 LED presets and 19 ASIAIR control values.
        public Dictionary<String, String[]> Settings { get; } = new Dictionary<String, String[]>() {
            ["LED"] = "5,20,50,100,200,500,1000".Split(','),
            ["ASIAIR"] = "0,4097,10,20,30,40,60,80,100,150,200,250,300,400,500,600,700,800,900".Split(',')
        };

        private SerialPort _port;
        private int _address;
        private volatile bool _closed;

        public FP1Device(String portName)
        {
            Array.Fill(Flash, (byte)0xFF);
            _port = new SerialPort(portName, 9600) { NewLine = "\n" };
            _port.Open();
            new Thread(run) { IsBackground = true }.Start();
        }

        public static void Main(String[] args)
        {
            new FP1Device(args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Close()
        {
            _closed = true;
            _port.Close();
        }

        private void run()
        {
            try
            {
                while (true)
                {
                    int first = _port.ReadByte();
                    // The bootloader's command bytes; no line of the panel's protocol starts with one.
                    if ("0ABEPQuUdtV".IndexOf((char)first) >= 0)
                    {
                        bootloader(first);
                    }
                    else if (first != '\n')
                    {
                        _port.WriteLine(answer(((char)first + _port.ReadLine()).TrimEnd('\r')));
                    }
                }
            }
            catch (Exception) when (_closed)
            {
            }
        }

        private String answer(String line)
        {
            String[] words = line.Split(' ');
            String[] fields = words.Length == 3 ? words[2].Split(',') : null;
            if (line == "ID")
            {
                return Name;
            }
            if (fields?.Length == 3 && words[0] == "SET" && words[1] == "PRESET")
            {
                Preset = fields;
                return "OK";
            }
            if (words.Length == 2 && words[0] == "GET" && Settings.TryGetValue(words[1], out String[] values))
            {
                return String.Join(",", values);
            }
            if (fields != null && words[0] == "SET" && Settings.TryGetValue(words[1], out values) && fields.Length == values.Length)
            {
                Settings[words[1]] = fields;
                return "OK";
            }
            return "ERR";
        }

        // Each command ends with 0x20; each answer is 0x14, its bytes, 0x10.
        private void bootloader(int command)
        {
            byte[] reply = new byte[0];
            switch (command)
            {
                case 'A': read(1); reply = new byte[] { 1 }; break;
                case 'B': read(20); break;
                case 'E': read(read(1)[0] - 1); break;
                case 'u': reply = new byte[] { 0x1E, 0x95, 0x0F }; break;
                case 'U':
                    byte[] address = read(2);
                    _address = (address[0] | address[1] << 8) * 2;
                    break;
                case 'V': read(4); reply = new byte[] { 0 }; break;
                case 'd':
                    byte[] page = read(3);
                    read(page[0] << 8 | page[1]).CopyTo(Flash, _address);
                    break;
                case 't':
                    byte[] size = read(3);
                    reply = Flash[_address..(_address + (size[0] << 8 | size[1]))];
                    break;
            }
            read(1);
            _port.Write(new byte[] { 0x14 }, 0, 1);
            _port.Write(reply, 0, reply.Length);
            _port.Write(new byte[] { 0x10 }, 0, 1);
        }

        private byte[] read(int count)
        {
            byte[] buffer = new byte[count];
            for (int i = 0; i < count; i++)
            {
                buffer[i] = (byte)_port.ReadByte();
            }
            return buffer;
        }
    }
}
