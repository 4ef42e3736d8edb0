namespace MelviTec.Domain.Entities
{
    /**
     * Model class for microcontroller board status update
     */
    public class MicroControllerStatus
    {
        /**
         * Page counter
         */
        public int PageCounter { get; set; }
        /**
         * Depth sensor, millimeters
         */
        public int DepthSensorMm { get; set; }
        /**
         * Paper Sensor Values
         */
        public readonly int[] PaperSensors = new int[4];

        /**
         * Presence sensor Values, Inner sensor, Outer sensor, Emergency sensor
         */
        public readonly int[] PresenceSensors = new int[3];
    }
}
