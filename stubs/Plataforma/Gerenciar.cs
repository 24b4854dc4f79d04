// Stand-in for the terminal platform's own screens the app pushes: job management, configuration menus, app type, header, GPS and offset screens.
using System.Collections.ObjectModel;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.ConfiguracaoAplicativos.Dados;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Trabalhos.Dados;
using Solribex.Maquina.Mensagens.ModuloControlador.TiposControlador.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDoDispositivo;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;
using Solribex.Maquina.Apresentacao.ModeloApresentacao;

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao
{
    public abstract class TelaPlataforma<TIn, TOut> : PresentationModelBase<TIn, TOut>
    {
        protected TelaPlataforma(NavigationController navigationController)
        {
            NavigationController = navigationController;
            ComandoVoltar = new SynchronizedCommand(() => NavigationController.PopAsync(this));
        }

        protected NavigationController NavigationController { get; }

        public TIn? Entrada { get; private set; }

        public ICommand ComandoVoltar { get; }

        protected override Task OnRunStarting(TIn input)
        {
            Entrada = input;
            OnPropertyChanged(nameof(Entrada));
            return Task.CompletedTask;
        }
    }
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo.Aplicativos
{
    using Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo;

    public interface AplicativoFertilizacao
    {
        Task Iniciar(CancellationToken cancellationToken);
    }

    public sealed class ModeloApresentacaoConfiguracaoAplicativoFertilizacao(Bus bus, NavigationController navigationController)
        : ModeloApresentacaoConfiguracaoAplicativoSpreader(bus, navigationController);
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarAplicativo
{
    public enum TipoBotaoConfiguracao
    {
        Nenhum,
        Aplicativo,
        Aplicacoes,
        Equipamento,
        Excluir
    }

    public sealed class ModeloApresentacaoSelecaoConfiguracao : TelaPlataforma<string, TipoBotaoConfiguracao>
    {
        public ModeloApresentacaoSelecaoConfiguracao(NavigationController navigationController) : base(navigationController)
        {
            BtnAplicativo = new SynchronizedCommand(() => Finish(TipoBotaoConfiguracao.Aplicativo));
            BtnAplicacoes = new SynchronizedCommand(() => Finish(TipoBotaoConfiguracao.Aplicacoes));
            BtnEquipamento = new SynchronizedCommand(() => Finish(TipoBotaoConfiguracao.Equipamento));
            BtnExcluir = new SynchronizedCommand(() => Finish(TipoBotaoConfiguracao.Excluir));
        }

        public ICommand BtnAplicativo { get; }
        public ICommand BtnAplicacoes { get; }
        public ICommand BtnEquipamento { get; }
        public ICommand BtnExcluir { get; }
    }
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarTrabalho
{
    public sealed class ModeloApresentacaoGerenciamentoTrabalho : TelaPlataforma<IdentidadeTrabalho, IdentidadeTrabalho>
    {
        private readonly Bus bus;

        public ModeloApresentacaoGerenciamentoTrabalho(Bus bus, NavigationController navigationController) : base(navigationController)
        {
            this.bus = bus;
            ComandoCriar = new SynchronizedCommand(Criar);
            ComandoSelecionar = new SynchronizedCommand(Selecionar);
        }

        public ObservableCollection<string> Trabalhos { get; } = [];
        public string NomeNovoTrabalho { get; set; } = string.Empty;
        public int Selecionado { get; set; } = -1;
        public ICommand ComandoCriar { get; }
        public ICommand ComandoSelecionar { get; }

        private List<Trabalho> lista = [];

        protected override async Task OnRunStarting(IdentidadeTrabalho input)
        {
            await base.OnRunStarting(input);
            await Atualizar();
        }

        private async Task Atualizar()
        {
            var sessao = await bus.Send(new ObterSessaoDoDispositivo());
            if (!sessao.TryGetValue(out var sessaoDoDispositivo, out _))
                return;
            lista = await bus.Send(new ObterTodosTrabalhos(sessaoDoDispositivo.Identidade.IdentidadeDispositivo));
            Trabalhos.Clear();
            foreach (var trabalho in lista)
                Trabalhos.Add(trabalho.Nome);
            Selecionado = lista.FindIndex(t => t.Identidade == Entrada);
        }

        private async Task Criar()
        {
            var sessao = await bus.Send(new ObterSessaoDoDispositivo());
            if (string.IsNullOrWhiteSpace(NomeNovoTrabalho) || !sessao.TryGetValue(out var sessaoDoDispositivo, out _))
                return;
            var identidade = await bus.Send(new CadastrarTrabalho(sessaoDoDispositivo.Identidade.IdentidadeDispositivo, NomeNovoTrabalho,
                sessaoDoDispositivo.Configuracao.IdentidadeCliente));
            NomeNovoTrabalho = string.Empty;
            await Atualizar();
            Selecionado = lista.FindIndex(t => t.Identidade == identidade);
        }

        private void Selecionar()
        {
            if (Selecionado >= 0 && Selecionado < lista.Count)
                Finish(lista[Selecionado].Identidade);
        }
    }
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.ConfiguracaoAplicativo
{
    public sealed class InformacaoHeader : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        public DateTime? Inicio { get; private set; }

        public void StartHorario()
        {
            Inicio ??= DateTime.Now;
            PropertyChanged?.Invoke(this, new(nameof(Inicio)));
        }

        public override string ToString() => Inicio is null ? "--:--" : $"{Inicio:HH:mm}";
    }

    public class ModeloApresentacaoConfiguracaoAplicativoSpreader : TelaPlataforma<Void, Void>
    {
        private readonly Bus bus;

        public ModeloApresentacaoConfiguracaoAplicativoSpreader(Bus bus, NavigationController navigationController) : base(navigationController)
        {
            this.bus = bus;
            ComandoSalvar = new SynchronizedCommand(Salvar);
        }

        public int TipoAplicativo { get; set; }
        public ICommand ComandoSalvar { get; }

        protected override async Task OnRunStarting(Void input)
        {
            var sessao = await bus.Send(new ObterSessaoDoDispositivo());
            if (!sessao.TryGetValue(out var sessaoDoDispositivo, out _))
                return;
            var dispositivo = sessaoDoDispositivo.Identidade.IdentidadeDispositivo;
            var resultado = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, dispositivo, dispositivo);
            if (resultado.TryGetValue(out var dispositivoAplicativo, out _))
                TipoAplicativo = dispositivoAplicativo.ConfiguracaoPadrao.Valor;
        }

        private async Task Salvar()
        {
            var sessao = await bus.Send(new ObterSessaoDoDispositivo());
            if (TipoAplicativo is not (1 or 2) || !sessao.TryGetValue(out var sessaoDoDispositivo, out _))
                return;
            var dispositivo = sessaoDoDispositivo.Identidade.IdentidadeDispositivo;
            var resultado = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(bus, dispositivo, dispositivo);
            if (!resultado.TryGetValue(out var dispositivoAplicativo, out _))
                return;
            dispositivoAplicativo.ConfiguracaoPadrao = new IdentidadeConfiguracaoAplicativo(FabricaIdentidadeAplicativo.Spreader, TipoAplicativo);
            await RepositorioDispositivoAplicativoSpreader.Alterar(bus, dispositivo, dispositivoAplicativo);
            Finish(Void.Value);
        }
    }
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos
{
    public sealed class ModeloApresentacaoSelecaoTelaConfiguracao(NavigationController navigationController)
        : TelaPlataforma<IdentidadeAplicativo, Void>(navigationController);
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacaoAplicativos.TelasConfiguracoes
{
    public sealed class ModeloApresentacaoConfiguracaoSecao(NavigationController navigationController)
        : TelaPlataforma<IdentidadeTipoControlador[], Void>(navigationController);

    public sealed class ModeloApresentacaoConfiguracaoDeslocamentoImplementoX(NavigationController navigationController)
        : TelaPlataforma<IdentidadeTipoControlador[], Void>(navigationController);

    public sealed class ModeloApresentacaoConfiguracaoDeslocamentoImplementoY(NavigationController navigationController)
        : TelaPlataforma<IdentidadeTipoControlador[], Void>(navigationController);

    public sealed class ModeloApresentacaoConfiguracaoDeslocamentoAntenaGps(NavigationController navigationController)
        : TelaPlataforma<IdentidadeTipoControlador, Void>(navigationController);

    public sealed class ModeloApresentacaoConfiguracoesGps(NavigationController navigationController)
        : TelaPlataforma<IdentidadeAplicativo, Void>(navigationController);
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarGps
{
    public sealed class ModeloApresentacaoConfiguracaoInformacoesGps(NavigationController navigationController)
        : TelaPlataforma<Void, Void>(navigationController);
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarEletronica
{
    public sealed class ModeloApresentacaoConfiguracoesGps(NavigationController navigationController) : TelaPlataforma<Void, Void>(navigationController);

    public sealed class ModeloApresentacaoInformacoesGps(NavigationController navigationController) : TelaPlataforma<Void, Void>(navigationController);

    public sealed class ModeloApresentacaoDeslocamentoLateral(NavigationController navigationController) : TelaPlataforma<Void, Void>(navigationController);
}

namespace Solribex.Maquina.Apresentacao.ModeloApresentacao.GerenciarControladores
{
    public sealed class ModeloApresentacaoConfiguracaoControlador(NavigationController navigationController)
        : TelaPlataforma<IdentidadeTipoControlador, Void>(navigationController);
}
