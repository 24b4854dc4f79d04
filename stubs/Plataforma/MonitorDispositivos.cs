// Stand-in for the terminal's monitor of the devices working per application (host program: plain stand-in).
using System.Collections.ObjectModel;

namespace Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao
{
    public sealed class MonitorDispositivosTrabalhandoPorAplicacao
    {
        public ObservableCollection<object> DispositivosTrabalhandoPorAplicacao { get; } = [];
    }

    public sealed class MonitorDispositivosTrabalhando
    {
        public object? Selecionado { get; set; }
    }

    public sealed class MonitorDispositivos
    {
        public MonitorDispositivosTrabalhandoPorAplicacao MonitorDispositivosTrabalhandoPorAplicacao { get; } = new();

        public MonitorDispositivosTrabalhando MonitorDispositivosTrabalhando { get; } = new();

        public void Parar()
        {
            MonitorDispositivosTrabalhando.Selecionado = null;
            MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.Clear();
        }
    }
}
