/*
 * Holds one legend band: a color and the value range it stands for, fixed at construction, plus a
 * count and a percentage that callers may overwrite.
 */
using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils
{
    public class Legenda
    {
        private readonly Color color;
        private readonly float maxValue;
        private readonly float minValue;
        private int quantity;
        private float porcentual;

        public Legenda(Color color, float minValue, float maxValue)
        {
            this.color = color;
            this.maxValue = maxValue;
            this.minValue = minValue;
        }

        public Color Color => color;
        public float MaxValue => maxValue;
        public float MinValue => minValue;
        /// <summary>
        /// Quantity and Porcentual start at zero and change only through these setters.
        /// </summary>
        public int Quantity { get => quantity; set => quantity = value; }
        public float Porcentual { get => porcentual; set => porcentual = value; }
    }
}
