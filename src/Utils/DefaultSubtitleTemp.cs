/*
 * Holds one legend subtitle entry: a color given as text and optional minimum, maximum, area and
 * rate values. The parameterless constructor and settable properties allow binding, while the
 * other constructor fills all five values at once.
 */
using System.Diagnostics.CodeAnalysis;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;

[SuppressMessage("Design", "CA1034:Nested types should not be visible", Justification = "Binding Maui")]
public class DefaultSubtitleTemp
{
    public DefaultSubtitleTemp()
    {
    }

    public DefaultSubtitleTemp(string subTitleColor, float? minValue, float? maxValue, float? areaValue, float? taxValue)
    {
        SubTitleColor = subTitleColor;
        MinValue = minValue;
        MaxValue = maxValue;
        AreaValue = areaValue;
        TaxValue = taxValue;
    }

    public string SubTitleColor { get; set; }
    public float? MinValue { get; set; }

    public float? MaxValue { get; set; }

    public float? AreaValue { get; set; }

    public float? TaxValue { get; set; }
}
