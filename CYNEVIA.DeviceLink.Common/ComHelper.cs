/*
 * Turns the serial port names that the machine reports into their port numbers, for callers that
 * scan or pick a port by number.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;

namespace CYNEVIA.DeviceLink.Common
{
    public static class ComHelper
    {
        /// <summary>
        /// 本机串口号：COM3 → 3, /dev/ttyS0 → 0
        /// </summary>
        public static List<int> GetComList()
        {
            List<int> comList = new List<int>();
            foreach (string name in SerialPort.GetPortNames())
            {
                // Only digits at the very end count, so COM10 gives 10. A name with no trailing
                // digits is left out, so the list can be shorter than the list of port names.
                Match match = Regex.Match(name, @"\d+$");
                if (match.Success)
                {
                    comList.Add(int.Parse(match.Value));
                }
            }
            return comList;
        }
    }
}
