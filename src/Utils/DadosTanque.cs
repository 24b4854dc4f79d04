/*
 * Holds one tank's display data: name, capacity, level in kg, optional refill amount, selection
 * flag and alarm threshold, plus computed values. The AlsoNotifyFor attributes from
 * PropertyChanged make changes to capacity, level or threshold also notify the computed
 * percentage, refill limit and alarm flag, so bound views refresh them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;
using Solribex.Maquina.Controladores.Mensagens.Fertil;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.Utils
{
    public class DadosTanque : INotifyPropertyChanged
    {
        public DadosTanque (string nome, float capacidade, float tanqueAtual, float abastecer, bool selecionado)
        {
            Nome = nome;
            Capacidade = capacidade;
            TanqueAtualEmKg = tanqueAtual;
            Abastecer = abastecer;
            Selecionado = selecionado;
        }
        
        /// <summary>
        /// Placeholder for a product id: capacity and level of zero make TanqueAtualPorcentagem
        /// 0/0, which is NaN in float, so ExibirAlarme stays false.
        /// </summary>
        public DadosTanque(EnumProduto id)
        {
            Id = id;
            Nome = "produto";
            Capacidade = 0;
            TanqueAtualEmKg = 0;
            Abastecer = null;
            Selecionado = false;
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        public EnumProduto Id { get; } 
        
        [AlsoNotifyFor(nameof(LimiteAbastecimento), nameof(TanqueAtualPorcentagem), nameof(ExibirAlarme))]
        public float Capacidade { get; set; }
        
        public string Nome { get; set; }
        
        [AlsoNotifyFor(nameof(TanqueAtualPorcentagem), nameof(ExibirAlarme), nameof(LimiteAbastecimento))]
        public float TanqueAtualEmKg { get; set; }
       
        [AlsoNotifyFor(nameof(ExibirAlarme))]
        public float PorcentagemNivelDoAlarme { get; set; }
        
        /// <summary>
        /// Example: 100 kg in a 500 kg tank gives 20.
        /// </summary>
        public float TanqueAtualPorcentagem => 100 * TanqueAtualEmKg / Capacidade;
        
        public float? Abastecer { get; set; }
        
        public float? LimiteAbastecimento => Capacidade - TanqueAtualEmKg;

        public bool Selecionado { get; set; }
        
        /// <summary>
        /// A threshold of zero or less turns the alarm off; with threshold 25 and the tank 20
        /// percent full it shows.
        /// </summary>
        public bool ExibirAlarme => PorcentagemNivelDoAlarme > 0 && TanqueAtualPorcentagem <= PorcentagemNivelDoAlarme;
    }
}
