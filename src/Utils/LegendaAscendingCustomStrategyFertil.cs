/*
 * Maps data values to colors for an ascending legend that runs from a start color and value to an
 * end color and value over a number of levels. The constructor checks the value order, stores the
 * settings and builds the legend last, and GetColor then scans those entries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solribex.Mathematics.Model;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Legends;
using Solribex.Validation;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
public partial class LegendaAscendingCustomStrategyFertil : LegendWithPaint, Legend
{
    private int levels;
    private Color iniColor;
    private readonly Color endColor;
    private float iniData;
    private readonly float endData;
    private readonly float paintSize;
    private readonly bool fill;
    private Collection<Legenda> legendas = new();
    private List<ColorRange> ranges = new();

    public LegendaAscendingCustomStrategyFertil(Color iniColor, Color endColor, float iniData, float endData,
        float paintSize, int levels, bool fill = true)
    {
        // Throws unless iniData is below endData.
        Verify.Operation(iniData < endData, "Initial value should be greater than the end value");
        this.iniColor = iniColor;
        this.endColor = endColor;
        this.iniData = iniData;
        this.endData = endData;
        this.paintSize = paintSize;
        this.levels = levels;
        this.fill = fill;
        CreateDataAscendingColorLegend();
    }

    public Color GetColor(float value)
    {
        // Sign is dropped, so -30 and 30 match the same entry. Example: with MaxValue 20 then 40,
        // 30 gets the second color; 50 exceeds none and falls through to the last.
        value = System.Math.Abs(value);
        foreach (var item in legendas)
            if (value < item.MaxValue)
                return item.Color;

        // Last throws if the collection is empty.
        return legendas.Last().Color;
    }

    public Paint GetPaint(float value)
    {
        value = System.Math.Abs(value);
        foreach (var item in legendas)
            if (value < item.MaxValue)
                return new(paintSize, Colors.Transparent, fill);

        return new(paintSize, Colors.Transparent, fill);
    }

    public Collection<Legenda> GetLegendas()
    {
        // Returns the field itself, so callers share and can change these entries.
        return legendas;
    }

    public IEnumerable<ColorRange> GetRanges()
    {
        return ranges.ToEnumerable();
    }
}
