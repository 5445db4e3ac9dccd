/*
 * Holds a port name and a serial number for a connected device, both starting as empty strings.
 */
namespace FenraLia.Utilities
{
    public class RfExplorer
    {
        public string PortName = "";

        public string SerialNumber = "";

        public RfExplorer()
        {

        }

        public void SetStartStop(ulong startHz, ulong stopHz)
        {

        }


        public void LcdOn()
        {

        }

        public void LcdOff()
        {

        }
    }
}
