// Stand-in for the terminal platform's base of a controller application model, which the app's own models derive from.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo.Dados;

namespace Solribex.Maquina.Controladores.ModeloAplicacao
{
    public abstract class ModeloAplicacaoControlador : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public SessaoDoDispositivo SessaoDoDispositivo { get; private set; } = new();

        public abstract ICommand ComandoInicializar { get; }

        public abstract ICommand ComandoAlterarComando { get; }

        public abstract ICommand ComandoAlterarStatus { get; }

        public abstract object ComandoAtual { get; }

        public void DefinirSessao(SessaoDoDispositivo sessaoDoDispositivo)
        {
            SessaoDoDispositivo = sessaoDoDispositivo;
            OnPropertyChanged(nameof(SessaoDoDispositivo));
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
