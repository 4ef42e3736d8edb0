using System;

namespace MelviTec.DataTransfer
{
    public class DeviceConfiguration
    {
        /// <summary>
        /// Nome da impressora de papel.
        /// </summary>
        public string LaserPrinterName { get; set; } = "HP LaserJet M109-M112";

        /// <summary>
        /// Número mínimo de vezes a confirmar a proximidade do objeto.
        /// </summary>
        public int ProximityMinimumChecks { get; set; }

        /// <summary>
        /// Tempo entre cada verificação da proximidade.
        /// </summary>
        public TimeSpan ProximityCheckInterval { get; set; }
    }
}
