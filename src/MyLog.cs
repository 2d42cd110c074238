/*
 * Writes text lines to a single log file through static methods, so any class can log after open
 * has run. The logstate field gates all output: Write and AddText do nothing unless it is OK. open
 * sets it to OK, or to OFF when the file cannot be created. Close sets it back to UNINIT, so a
 * later open can create the file again. Each message is kept or dropped by comparing its Level
 * with logLevel.
 */
using System;
using System.Text;
using System.IO;

namespace BattleMeister
{
    public static class MyLog
    {
        static FileStream fs = null;
        public enum LogState { UNINIT, OFF, ERROR, OK };
        private static LogState logstate = LogState.UNINIT;
        public enum Level { TERSE, MODERATE, VERBOSE };
        static Level logLevel = Level.TERSE;
        public static void open() { open("log.txt"); }
        public static void open(string fname)
        {
            // Once a create has failed, the state stays OFF, so later open calls do not retry and
            // logging stays disabled for the rest of the run.
            if (logstate == LogState.OFF) return;
            try
            {
                // File.Create truncates an existing file, so each successful open starts an empty
                // log.
                fs = System.IO.File.Create(fname);
            }
            catch
            {
                logstate = LogState.OFF;
                return;
            }
            logstate = LogState.OK;
        }

        public static void WriteLine(String line, Level lvl)
        {
            Write(line + "\r\n", lvl);
        }

        public static void WriteLine(String line)
        {
            WriteLine(line, Level.TERSE);
        }

        public static void Write(String line, Level lvl) 
        {
            if (logstate != LogState.OK) return;
            // logLevel starts at TERSE and nothing here changes it, so only TERSE messages pass
            // and MODERATE or VERBOSE ones are dropped.
            if (lvl > logLevel) return;
            AddText(fs, line);
            // Flushing after each write puts the text on disk at once, so the log is current even
            // if Close is never reached.
            fs.Flush();
        }
        public static void Write(String line) 
        { 
            Write(line, Level.TERSE); 
        }

        public static void Close() 
        {
            if (logstate != LogState.OK) return;
            fs.Close(); 
            logstate = LogState.UNINIT;
        }

        public static bool getLogOpen() { return logstate == LogState.OK; }

        public static bool getLogOff() { return logstate == LogState.OFF; }

        private static void AddText(FileStream fs, string value)
        {
            if (value == null || value.Length < 1) return;
            if (logstate != LogState.OK) return;

            // convert the string to a byte array 
            byte[] buffers = new System.Text.UTF8Encoding(true).GetBytes(value);

            // write the filestream
            fs.Write(buffers, 0, buffers.Length);
        }
    }
}
