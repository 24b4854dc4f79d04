/*
 * Describes one legend entry, with its color, value range, value and percentage, and text forms of
 * the range and color for display.
 */
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils;

public class ItemLegenda
{
    public Color Color { get; set; }

    public float RangeStart { get; set; }
    public float RangeEnd { get; set; }

    public string RangeFormatted
    {
        get
        {
            // First-item check wins over last-item; a middle range from 20 to 40 shows as "21 -
            // 40", so it does not repeat the previous entry's end.
            if (IsFirstItem)
            {
                //Primeiro item exibe '<20'
                return $"<{RangeEnd:F0}";
            }
            else if (IsLastItem)
            {
                //Último item exibe '>100'
                return $">{RangeStart:F0}";
            }
            else
            {
                //Intervalo normal
                return $"{RangeStart + 1:F0} - {RangeEnd:F0}";
            }
        }
    }

    public float Value { get; set; }

    public float Percentage { get; set; }

    /// <summary>
    /// Alpha comes first, then red, green and blue, each as two uppercase hex digits.
    /// </summary>
    public string ColorString => $"#{Color.Alpha:X2}{Color.Red:X2}{Color.Green:X2}{Color.Blue:X2}";

    public bool IsFirstItem { get; set; }
    public bool IsLastItem { get; set; }
}
