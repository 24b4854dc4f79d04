// Stand-in for the maker's Solribex.Mathematics drawing model: colours, paints and legends.
namespace Solribex.Mathematics.Model.Drawing
{
    public readonly record struct Color(int Alpha, int Red, int Green, int Blue)
    {
        public Color(int red, int green, int blue) : this(255, red, green, blue)
        {
        }
    }

    public static class Colors
    {
        public static readonly Color Transparent = new(0, 0, 0, 0);
        public static readonly Color Red = new(255, 0, 0);
        public static readonly Color Green = new(0, 128, 0);
        public static readonly Color Blue = new(0, 0, 255);
        public static readonly Color Yellow = new(255, 255, 0);
    }

    public readonly struct Paint(float size, Color color, bool fill = false, bool adaptiveColor = false)
    {
        public Color Color => color;
        public bool Fill => fill;
    }

    public readonly struct ColorRange(Color color, Paint paint, float f, float t)
    {
        public Color Color => color;
        public Paint Paint => paint;
        public float StartRange => f;
        public float EndRange => t;
    }

    public interface Legend
    {
        Color GetColor(float value);
    }

    public interface LegendWithPaint : Legend
    {
        Paint GetPaint(float value);

        IEnumerable<ColorRange> GetRanges() => [];
    }
}

namespace Solribex.Mathematics.Model.Legends
{
    using Solribex.Mathematics.Model.Drawing;

    public sealed class LegendaFixa(Color color, Paint paint) : LegendWithPaint
    {
        public Color GetColor(float value) => color;

        public Paint GetPaint(float value) => paint;

        public IEnumerable<ColorRange> GetRanges() => [new ColorRange(color, paint, float.MinValue, float.MaxValue)];
    }
}

namespace Solribex.Mathematics.Model
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerable<T> items) => items.Select(item => item);
    }
}
