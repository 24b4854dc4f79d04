using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.Configuracoes.Microcontroladores.M2.Telemetrias.RetificadoReal.ResultadoOperacao.Operacao.Lavoura.CalculosDeMapa;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao.Legendas;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloHidraulicoAplicativo;

/// <summary>
/// Modelo da página do mapa de trabalho antes do início da operação em motor hidráulico.
/// </summary>
public class ModeloApresentacaoMapaTrabalhoHidraulico : PresentationModelBase<Void, Void>
{
        #region Legendas

        /// <summary>
        /// Variável para armazenar a legenda do apontamento alarme
        /// </summary>
        private Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaApontamentoAlarme = new Mathematics.Model.Legends.LegendaFixa(
            Mathematics.Model.Drawing.Colors.Red,
            new Mathematics.Model.Drawing.Paint(1, Mathematics.Model.Drawing.Colors.Red, true)); // Cor vermelha - Apontamento de alarme

        /// <summary>
        /// Variável da legendaTelemetriaPontual
        /// </summary>
        private Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaPontual = new Mathematics.Model.Legends.LegendaFixa(
            Mathematics.Model.Drawing.Colors.Blue,
            new Mathematics.Model.Drawing.Paint(1, Mathematics.Model.Drawing.Colors.Blue, true));  // Cor Azul - Telemetria Pontual

        /// <summary>
        /// Variável da legendaTelemetriaIntermitente
        /// </summary>
        private Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaIntermitente = new Mathematics.Model.Legends.LegendaFixa(
            Mathematics.Model.Drawing.Colors.Yellow,
            new Mathematics.Model.Drawing.Paint(1, Mathematics.Model.Drawing.Colors.Yellow, true)); // Cor amarela - Telemetria Intermitente

        /// <summary>
        /// Variável da legendaTelemetriaContinuaResumida
        /// </summary>
        private Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaContinuaResumida = new Mathematics.Model.Legends.LegendaFixa(
            new Mathematics.Model.Drawing.Color(150, 118, 253, 158), // Cor Verde - TelemetriaContinuaResumida
            new Mathematics.Model.Drawing.Paint(0, new Mathematics.Model.Drawing.Color(0, 118, 253, 158), true));

        /// <summary>
        /// Variável da legendaTelemetriaContinuaCompleta
        /// </summary>
        private Mathematics.Model.Drawing.LegendWithPaint legendaTelemetriaContinua = new Mathematics.Model.Legends.LegendaFixa(
            new Mathematics.Model.Drawing.Color(150, 118, 253, 158), // Cor Verde - TelemetriaContinua
            new Mathematics.Model.Drawing.Paint(0, new Mathematics.Model.Drawing.Color(150, 118, 253, 158), true));

        #endregion

        #region Variaveis

        /// <summary>
        /// Navigation modeo do mapa
        /// </summary>
        private bool navigationMode;

        /// <summary>
        /// Modo perspectiva do mapa
        /// </summary>
        private bool perspectiveMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="modeloAplicacaoControladorFertilMotorHidraulico">Modelo do controlador</param>
        /// <param name="monitor">Objeto que armazena a lista de dispositivos</param>
        public ModeloApresentacaoMapaTrabalhoHidraulico(ModeloAplicacaoControladorFertilMotorHidraulico modeloAplicacaoControladorFertilMotorHidraulico, MonitorDispositivos monitor)
            {
                ModeloAplicacaoControladorFertilMotorHidraulico = modeloAplicacaoControladorFertilMotorHidraulico;
                MonitorDispositivos = monitor;
            }

        #endregion

        #region Propriedades

        /// <summary>
        /// Propriedade que guarda um objeto contendo a lista de dispositivos.
        /// </summary>
        public MonitorDispositivos MonitorDispositivos { get; }

        /// <summary>
        /// Propriedade Navegação
        /// </summary>
        public bool NavigationMode
        {
            get => navigationMode;

            private set
            {
                // An unchanged value is ignored, so no redundant PropertyChanged is raised.
                // CenterVehicleOnScreen relies on this by toggling the value.
                if (navigationMode == value)
                {
                    return;
                }

                navigationMode = value;
                OnPropertyChanged(nameof(NavigationMode));
            }
        }

        /// <summary>
        /// Propriedade Perpectiva
        /// </summary>
        public bool PerspectiveMode
        {
            get => perspectiveMode;

            private set
            {
                if (perspectiveMode == value)
                {
                    return;
                }

                perspectiveMode = value;
                OnPropertyChanged(nameof(PerspectiveMode));
            }
        }

        /// <summary>
        /// Modelo do controlador
        /// </summary>
        public ModeloAplicacaoControladorFertilMotorHidraulico ModeloAplicacaoControladorFertilMotorHidraulico { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Função para ativar o filtro de perspectiva
        /// </summary>
        /// <param name="perspectiveMode">Valor do flitro</param>
        public void SetPerspectiveMode(bool perspectiveMode)
        {
            if (perspectiveMode == true)
            {
                // Navigation is set before perspective, so perspective is never on without
                // navigation, even for listeners woken by the first notification.
                NavigationMode = true;
                PerspectiveMode = true;
            }
            else
            {
                // Turning perspective off leaves navigation as it was.
                PerspectiveMode = false;
            }
        }

        /// <summary>
        /// Função para ativar o filtro de navegação
        /// </summary>
        /// <param name="navigationMode">Valor do flitro</param>
        public void SetNavigationMode(bool navigationMode)
        {
            // While perspective is on, navigation is locked, because perspective depends on it.
            if (PerspectiveMode == true)
            {
                return;
            }

            NavigationMode = navigationMode;
        }

        /// <summary>
        /// Função pra centralizar o veículo na tela
        /// </summary>
        public void CenterVehicleOnScreen()
        {
            // Both flags are cleared and set again because the setters ignore an unchanged value,
            // so assigning true alone would raise no notification. Perspective is turned off
            // before navigation and back on after it, so perspective is never on while navigation
            // is off.
            if (PerspectiveMode)
            {
                PerspectiveMode = false;
                NavigationMode = false;
                NavigationMode = true;
                PerspectiveMode = true;
                return;
            }

            // Navigation is dropped and raised again so listeners get a change notification even
            // when it was already true.
            NavigationMode = false;
            NavigationMode = true;
        }

        /// <summary>
        /// Função chamada ao final da tarefa
        /// </summary>
        /// <returns>Tarefa a ser executada</returns>
        protected override Task OnRunFinishing()
        {
            // This detaches the handler attached in OnRunStarting, so a finished page no longer
            // restyles devices.
            MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged -= OnDispositivosTrabalhandoPorAplicacao_CollectionMudou;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Função chamada no início da tarefa
        /// </summary>
        /// <param name="input">Parâmetro de entrada da tarefa</param>
        /// <returns>Tarefa a ser executada</returns>
        protected override Task OnRunStarting(Void input)
        {
            // The handler is attached on start and detached in OnRunFinishing. Only items added or
            // replaced after this point get legends here; items already in the collection are not
            // touched.
            MonitorDispositivos.MonitorDispositivosTrabalhandoPorAplicacao.DispositivosTrabalhandoPorAplicacao.CollectionChanged += OnDispositivosTrabalhandoPorAplicacao_CollectionMudou;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Quando os valores da lista são modificados
        /// </summary>
        /// <param name="sender">Quem enviou</param>
        /// <param name="e">Evento</param>
        private void OnDispositivosTrabalhandoPorAplicacao_CollectionMudou(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Remove and Reset carry no new items and end here. Move does reach the switch, but it
            // changes nothing.
            if (e.NewItems is null)
            {
                return;
            }

            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // Every new item must be of this type, or the foreach cast throws
                    // InvalidCastException.
                    foreach (Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao.DispositivoTrabalhandoPorAplicacao item in e.NewItems)
                    {
                        // The same legend instances are shared by every device, so changing a
                        // legend's colour or paint affects all of them at once.
                        item.ColecaoApontamentoAlarme.Legenda = this.legendaTelemetriaApontamentoAlarme;
                        item.ColecaoTelemetriaPontual.Legenda = this.legendaTelemetriaPontual;
                        // The summarized point collection reuses the full point legend. The
                        // intermittent pair below does the same.
                        item.ColecaoTelemetriaPontualResumida.Legenda = this.legendaTelemetriaPontual;
                        item.ColecaoTelemetriaIntermitente.Legenda = this.legendaTelemetriaIntermitente;
                        item.ColecaoTelemetriaIntermitenteResumida.Legenda = this.legendaTelemetriaIntermitente;
                        item.ColecaoTelemetriaContinua.Legenda = this.legendaTelemetriaContinua;
                        // Only the continuous summary has its own legend. It shares the fill
                        // colour of the full continuous legend but differs in its paint colour.
                        item.ColecaoTelemetriaContinuaResumida.Legenda = this.legendaTelemetriaContinuaResumida;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        #endregion
}
