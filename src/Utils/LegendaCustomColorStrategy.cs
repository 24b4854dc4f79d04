/*
 * Splits a value range into equal bands, one per color, at construction. It maps a value to the
 * color or paint of the first band whose upper limit exceeds it. The last band has no upper limit,
 * so values above the range take the last color and values below it take the first. A paint passed
 * to the constructor replaces the per-band paint for every value.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils
{
    public class LegendaCustomColorStrategy : LegendWithPaint, Legend
    {
        #region Fields

        private readonly bool fill;
        private Collection<Legenda> legendas = new Collection<Legenda>();
        private float iniData;
        private float endData;
        private Color[] colors;
        private float paintSize;
        private Paint? paint;

        #endregion

        #region Constructors

        public LegendaCustomColorStrategy(Color[] colors, float initialValue, float endValue, float paintSize, bool fill)
        {
            // Requiring the start to be below the end keeps the band width positive.
            Verify.Operation(initialValue < endValue, "Initial Data must be greater than end data");
            this.colors = colors;
            this.iniData = initialValue;
            this.endData = endValue;
            this.paintSize = paintSize;
            this.fill = fill;

            CreateDataAscendingColorLegend();
        }

        public LegendaCustomColorStrategy(Color[] colors, float initialValue, float endValue, float paintSize, Paint paint)
        {
            Verify.Operation(initialValue < endValue, "Initial Data must be greater than end data");
            this.colors = colors;
            this.iniData = initialValue;
            this.endData = endValue;
            this.paintSize = paintSize;
            this.paint = paint;

            CreateDataAscendingColorLegend();
        }

        #endregion

        #region Properties

        public Collection<Legenda> Legendas => legendas;

        #endregion

        #region Methods

        public Color GetColor(float value)
        {
            Color color;

            // Only the bands before the last are tested; any value not matched falls to the last
            // band, whose upper limit is float.MaxValue.
            for (int i = 0; i < (colors.Length - 1); i++)
            {
                if (value < legendas[i].MaxValue)
                {
                    color = legendas[i].Color;
                    return color;
                }
            }
            color = legendas.Last().Color;
            return color;
        }

        public Paint GetPaint(float value)
        {
            // A fixed paint takes precedence over the bands, and the fill flag plays no part in
            // that case.
            if (this.paint.HasValue)
            {
                return this.paint.Value;
            }
            
            Paint paint;
            
            for (int i = 0; i < (colors.Length - 1); i++)
            {
                if (value < legendas[i].MaxValue)
                {
                    paint = new Paint(paintSize, legendas[i].Color, fill);
                    return paint;
                }
            }

            paint = new Paint(paintSize, legendas.Last().Color, fill);
            return paint;
        }

        private void CreateDataAscendingColorLegend()
        {
            float initialValue = iniData;
            // Example: four colors over 0 to 100 give a width of 25 and bands starting at 0, 25,
            // 50 and 75, the last running to float.MaxValue, so 100 itself takes the fourth color.
            float interval = (endData - iniData) / colors.Length;

            legendas.Add(new Legenda(colors[0], initialValue, initialValue + interval));

            for (int i = 1; i < (colors.Length - 1); i++)
            {
                initialValue += interval;

                legendas.Add(new Legenda(colors[i], initialValue, initialValue + interval));
            }
            // The last band starts one width after the previous one; with a single color it starts
            // at the end value, so that color fills both bands.
            legendas.Add(new Legenda(colors[colors.Length - 1], initialValue + interval, float.MaxValue));
        }

        #endregion
    }
}
