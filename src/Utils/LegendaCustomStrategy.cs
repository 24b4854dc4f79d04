/*
 * Builds a stepped color legend that splits [initial, end] into a number of bands, with colors
 * interpolated linearly from the start color to the end color. Both constructors require initial <
 * end, store their settings and build the bands. The second supplies a fixed Paint that GetPaint
 * returns for every value and whose Fill is what GetFill reports. GetColor and GetPaint compare
 * the value with the upper bound of each band except the last one.
 */
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;

public class LegendaCustomStrategy : LegendWithPaint
{
    private readonly bool fill;
    private float iniData;
    private float endData;
    private Color iniColor;
    private Color endColor;
    private int levels;
    private float paintSize;
    private Paint? paint;

    private System.Collections.ObjectModel.Collection<Legenda> legendas = [];

    public LegendaCustomStrategy(Color initialIniColor, Color endColor, float initialValue, float endValue, float paintSize, int levels, bool fill)
    {
        Validation.Verify.Operation(initialValue < endValue, "Initial Data must be greater than end data");
        iniColor = initialIniColor;
        this.endColor = endColor;
        iniData = initialValue;
        endData = endValue;
        this.paintSize = paintSize;
        this.levels = levels;
        this.fill = fill;
        CreateDataAscendingColorLegend();
    }

    public LegendaCustomStrategy(Color initialIniColor, Color endColor, float initialValue, float endValue, float paintSize, int levels, Paint paint)
    {
        Validation.Verify.Operation(initialValue < endValue, "Initial Data must be greater than end data");
        iniColor = initialIniColor;
        this.endColor = endColor;
        iniData = initialValue;
        endData = endValue;
        this.paintSize = paintSize;
        this.levels = levels;
        this.paint = paint;
        CreateDataAscendingColorLegend();
    }

#nullable enable
    public System.Collections.ObjectModel.Collection<Legenda> Legendas => legendas;

    public Color GetInitialColor()
    {
        return iniColor;
    }

    public Color GetEndColor()
    {
        return endColor;
    }

    public int GetLevels()
    {
        return levels;
    }

    public float GetInitialData()
    {
        return iniData;
    }

    public float GetEndData()
    {
        return endData;
    }

    public float GetPaintSize()
    {
        return paintSize;
    }

    public bool GetFill()
    {
        return paint is not null ? paint.Value.Fill : fill;
    }
    public IEnumerable<ColorRange> GetRanges() => Enumerable.Empty<ColorRange>();



    public Color GetColor(float value)
    {
        // Values below the first band's upper bound, including those under the initial value, get
        // the first color. Anything not caught by the first levels-1 bands falls through to the
        // last entry.
        for (int i = 0; i < levels - 1; i++)
        {
            if (value < legendas[i].MaxValue)
                return legendas[i].Color;
        }

        return legendas.Last().Color;
    }

    public Paint GetPaint(float value)
    {
        if (paint is not null) return paint.Value;
        for (int i = 0; i < levels - 1; i++)
        {
            if (value < legendas[i].MaxValue)
                return new Paint(paintSize, legendas[i].Color, fill);
        }

        return new Paint(paintSize, legendas.Last().Color, fill);
    }
#nullable disable

    /// <summary>
    /// When levels is zero or negative, it becomes the largest per-channel color difference, e.g.
    /// black to (255,128,0) gives 255 levels.
    /// </summary>
    private void CreateDataAscendingColorLegend()
    {
        if (levels <= 0)
        {
            var diferencaRed = Math.Abs(endColor.Red - iniColor.Red);
            var diferencaGreen = Math.Abs(endColor.Green - iniColor.Green);
            var diferencaBlue = Math.Abs(endColor.Blue - iniColor.Blue);
            levels = Math.Max(Math.Max(diferencaRed, diferencaGreen), diferencaBlue);
        }

        float dataValue = iniData;
        float fatorRed = (endColor.Red - iniColor.Red) / (float)levels;
        float fatorGreen = (endColor.Green - iniColor.Green) / (float)levels;
        float fatorBlue = (endColor.Blue - iniColor.Blue) / (float)levels;

        // Example with initial 0, end 100 and 4 levels: the step is 25. The first band is 0–25 in
        // the start color, the loop adds 25–50 and 50–75 with colors one and two steps along, and
        // the last band starts at 75 in the end color, giving four entries.
        float factorData = (endData - iniData) / levels;

        float red = iniColor.Red;
        float green = iniColor.Green;
        float blue = iniColor.Blue;

        legendas.Add(new Legenda(iniColor, dataValue, dataValue + factorData));

        // With levels of 1 the loop is skipped and the legend still holds two entries: the first
        // band, and the end color starting at the end value.
        for (int i = 1; i < levels - 1; i++)
        {
            red += fatorRed;
            green += fatorGreen;
            blue += fatorBlue;
            dataValue += factorData;
            // Channels are truncated to int, so 127.9 becomes 127.
            legendas.Add(new Legenda(new Color((int)red, (int)green, (int)blue), dataValue, dataValue + factorData));
        }

        // Using int.MaxValue as the upper bound leaves the top band open-ended.
        legendas.Add(new Legenda(endColor, dataValue + factorData, int.MaxValue));
    }
}
