namespace TorreZo
{
    public partial class TorreZoImaging
    {
        // Points per unit of measurementUnit (PdfSetMeasurementUnit).
        private float PointsPerUnit()
        {
            switch (this.measurementUnit)
            {
                case PdfMeasurementUnit.PdfMeasurementUnitInch:
                    return 72f;
                case PdfMeasurementUnit.PdfMeasurementUnitMillimeter:
                    return 72f / 25.4f;
                case PdfMeasurementUnit.PdfMeasurementUnitCentimeter:
                    return 72f / 2.54f;
                default:
                    return 1f;
            }
        }

        /// <summary>A length in the measurement unit, in points.</summary>
        private float UnitsToPoints(float value)
        {
            return value * this.PointsPerUnit();
        }

        /// <summary>A length in points, in the measurement unit.</summary>
        private float PointsToUnits(float points)
        {
            return points / this.PointsPerUnit();
        }

        /// <summary>A length in pixels at dpi dots per inch, in the measurement unit.</summary>
        private float PixelsToUnits(float pixels, int dpi)
        {
            return this.PointsToUnits(pixels / dpi * 72f);
        }
    }
}
