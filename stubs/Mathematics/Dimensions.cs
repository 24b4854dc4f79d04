// Stand-in for the maker's Solribex.Mathematics dimension types (lengths, masses, times, speeds).
namespace Solribex.Mathematics.Model.Dimensions.Length
{
    public readonly record struct Metre(double Value);
}

namespace Solribex.Mathematics.Model.Dimensions.Mass
{
    public readonly record struct Kilogram(float Value);
}

namespace Solribex.Mathematics.Model.Dimensions.Time
{
    public readonly record struct Second(float Value)
    {
        public static readonly Second Zero = new(0);

        public static Second operator +(Second a, Second b) => new(a.Value + b.Value);

        public static implicit operator Second(float valor) => new(valor);
    }
}

namespace Solribex.Mathematics.Model.Dimensions.Speed
{
    public readonly record struct KilometrePerHour(float Value);

    public readonly record struct MetrePerSecond(float Value);

    public static class Conversion
    {
        public static MetrePerSecond ToMetrePerSecond(KilometrePerHour velocidade) => new(velocidade.Value / 3.6f);
    }
}
