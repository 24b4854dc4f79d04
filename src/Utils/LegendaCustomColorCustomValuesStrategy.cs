/*
 * Maps a value to a color using bands placed symmetrically around zero from percentage thresholds.
 * The constructor builds the bands into a list keyed by (low, high) and ordered by RangeComparer,
 * then copies them into the ColorRange list returned by GetRanges. GetColor scans the bands in
 * ascending order and returns the first closed interval that contains the value.
 */
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;
#nullable enable
public class LegendaCustomColorCustomValuesStrategy : LegendWithPaint
{
    private readonly SortedList<(float LessThan, float GreaterThan), Color> colorRanges;
    private Color colorDefault;
    private List<ColorRange> ranges = [];

    public LegendaCustomColorCustomValuesStrategy(Color colorDefault, IEnumerable<(float Porcentagem, Color Color)> porcentajes)
    {
        colorRanges = new SortedList<(float, float), Color>(new RangeComparer());
        this.colorDefault = colorDefault;
        BuildRanges(porcentajes);
        InitializeColorRanges();
    }

    public Color GetColor(float value)
    {
        foreach (var range in colorRanges)
        {
            if (value >= range.Key.LessThan && value <= range.Key.GreaterThan)
            {
                return range.Value;
            }
        }
        // Returned when no band contains the value, e.g. NaN, which fails every comparison.
        return Colors.Blue;
    }

    public Paint GetPaint(float value)
    {
        return new Paint(0, GetColor(value), true);
    }
    public IEnumerable<ColorRange> GetRanges() => ranges;


    /// <summary>
    /// Example with thresholds 20 (red) and 10 (yellow): the sorted order is 20, 10. This gives red
    /// for (MinValue,-20) and (20,MaxValue), yellow for (-20,-10) and (10,20), and the default
    /// color for (-10,10). Shared edges go to the lower-keyed band, so 20 maps to yellow and -20 to
    /// red.
    /// </summary>
    private void BuildRanges(IEnumerable<(float Porcentagem, Color Color)> porcentajes)
    {
        var porcentajesOrdered = porcentajes.OrderByDescending(p => p.Porcentagem).ToList();

        // With no thresholds there is a single red band over the whole float range, and the
        // default color is not used.
        if (porcentajesOrdered.Count == 0)
        {
            AddToColorRanges((float.MinValue, float.MaxValue), Colors.Red);
            return;
        }

        for (int i = 0; i < porcentajesOrdered.Count; i++)
        {
            (float pc, Color color) = porcentajesOrdered[i];
            if (i == 0) //first
            {
                AddToColorRanges((float.MinValue, -pc), color);
                AddToColorRanges((pc, float.MaxValue), color);
            }
            else
            {
                float prevPc = porcentajesOrdered[i - 1].Porcentagem;
                AddToColorRanges((-prevPc, -pc), color);
                AddToColorRanges((pc, prevPc), color);
            }
        }
        var last = porcentajesOrdered.Last().Porcentagem;
        AddToColorRanges((-last, last), colorDefault);
    }
    private void AddToColorRanges((float LessThan, float GreaterThan) range, Color color)
    {
        // Keys that match an existing one within the comparer's 0.0001 tolerance are skipped, so
        // the first color added for a band wins, e.g. when a threshold is repeated.
        if (!colorRanges.ContainsKey(range))
            colorRanges.Add(range, color);
    }

    private void InitializeColorRanges()
    {
        foreach (var colorRange in colorRanges)
        {
            ranges.Add(new ColorRange(colorRange.Value, new Paint(0, colorRange.Value, true), f: colorRange.Key.LessThan, t: colorRange.Key.GreaterThan));
        }
    }
}
#nullable disable
