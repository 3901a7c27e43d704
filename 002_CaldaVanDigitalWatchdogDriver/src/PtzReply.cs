/*
 * Decimal x, y and z values carried in a PTZ command's reply.
 */
namespace CaldaVan.DigitalWatchdog.Driver
{
    public class PtzReply
    {
        public decimal x { get; set; }

        public decimal y { get; set; }

        public decimal z { get; set; }
    }
}
