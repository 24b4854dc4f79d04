/*
 * Holds one product's capacity-alarm settings for data binding: a fixed identification, a display
 * name, a tank capacity, an alarm level in kilograms, and that level as a percentage of capacity.
 * Each setter ignores an unchanged value and otherwise raises PropertyChanged. Capacity and
 * alarm-level changes also announce the derived percentage, so bound views re-read it.
 */
namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils
{
    using System;
    using System.ComponentModel;

    public class DadosAlarmeCapacidade : INotifyPropertyChanged
    {
        private string nomeProduto;
        private float capacidadeDoTanque;
        private float kgNivelAlarme;

        public DadosAlarmeCapacidade(string identificacao)
        {
            this.Identificacao = identificacao;
            // The name starts as the identification. No handler can be attached yet, so this
            // raises no visible notification.
            this.NomeProduto = identificacao;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Identificacao { get; }

        public string NomeProduto
        {
            get => this.nomeProduto;
            set
            {
                if (string.Equals(this.nomeProduto, value, StringComparison.Ordinal))
                    return;
                this.nomeProduto = value;
                this.RaisePropertyChanged(nameof(NomeProduto));
            }
        }


        public float CapacidadeDoTanque
        {
            get => this.capacidadeDoTanque;
            set
            {
                if (this.capacidadeDoTanque == value)
                    return;
                this.capacidadeDoTanque = value;
                this.RaisePropertyChanged(nameof(PorcentagemNivelAlarme));
                this.RaisePropertyChanged(nameof(CapacidadeDoTanque));
            }
        }

        public float KgNivelAlarme
        {
            get => this.kgNivelAlarme;
            set
            {
                if (this.kgNivelAlarme == value)
                    return;
                this.kgNivelAlarme = value;
                this.RaisePropertyChanged(nameof(PorcentagemNivelAlarme));
                this.RaisePropertyChanged(nameof(KgNivelAlarme));
            }
        }


        /// <summary>
        /// Capacity 2000 and alarm 500 give 25. Alarm 3000 gives 150, clamped to 100. Zero or
        /// negative capacity yields 0 instead of dividing.
        /// </summary>
        public float PorcentagemNivelAlarme => this.CapacidadeDoTanque > 0 ? Math.Clamp(this.KgNivelAlarme / this.CapacidadeDoTanque * 100, 0, 100) : 0;

        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
