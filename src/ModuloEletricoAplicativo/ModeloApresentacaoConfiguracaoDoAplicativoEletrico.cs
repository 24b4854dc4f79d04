using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Framework.Infraestrutura;
using Solribex.Infraestrutura.Dependency;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosAplicativo;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.Aplicativos;
using Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloSpreader.DispositivoAplicativos;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.DispositivosControlando;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposAplicacao;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloFertil.TiposControlador;
using Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.ModeloAplicacaoControlador;
using Solribex.Maquina.Controladores.Mensagens.DispositivosTrabalhandoPorAplicacao;
using Solribex.Maquina.Mensagens.ModuloCapacidade.Aplicativos.Dados.Parametros;
using Solribex.Maquina.Mensagens.ModuloCapacidade.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosAplicativo;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.SessoesDeTrabalho.Dados;
using Solribex.Mathematics.Model.Dimensions.Length;
using Solribex.Presentation.View;
using Solribex.Presentation.View.UseCase;

namespace Solribex.Maquina.Controladores.ModeloApresentacao.Aplicativos.Fertil.ModuloEletricoAplicativo
{
    /// <summary>
    /// Representa o modelo de apresentação para a configuração do aplicativo Eletrico.
    /// Esta classe gerencia as operações relacionadas à visualização e manipulação
    /// das configurações do aplicativo.
    /// </summary>
    public class ModeloApresentacaoConfiguracaoDoAplicativoEletrico : PresentationModelBase<Void, Void>
    {
        /// <summary>
        /// Representa o barramento de mensagens utilizado na aplicação.
        /// Este objeto é responsável por enviar e receber mensagens entre
        /// diferentes componentes ou módulos	da aplicação.
        /// </summary>
        private readonly Bus bus;

        /// <summary>
        /// Gerencia a exibição de mensagens para o usuário dentro da aplicação.
        /// Utilizado para mostrar informações, avisos ou erros por meio
        /// de caixas de diálogo.
        /// </summary>
        private readonly MessageDialog messageDialog;

        /// <summary>
        /// Controla a quantidade de sessões no eletrico.
        /// Este campo é utilizado para gerenciar o número total de sessões realizadas.
        /// </summary>
        private int quantidadeSessao;

        /// <summary>
        /// Representa o comando utilizado para operações de salvamento.
        /// Este campo armazena uma instância de `ICommand` que é invocada quando o
        /// evento de salvar é acionado na interface do usuário. Geralmente é vinculado a
        /// botões ou menus que requerem a funcionalidade de salvar a configuração.
        /// </summary>
        private ICommand comandoSalvar;

        /// <summary>
        /// monitor de dispositivos trabalhando
        /// </summary>
        private MonitorDispositivos monitorDispositivos;

        /// <summary>
        /// Armazena a quantida de giros no teste do motor.
        /// Utilizado para configuração ou monitoramento do número de rotações
        /// do motor durante diferentes estados ou operações.
        /// </summary>
        private string quantidadeDeGirosNoTesteMotor = string.Empty;

        /// <summary>
        /// Armazena o valor do RPM usado no teste do motor.
        /// Utilizado para configuração ou monitoramento do motor.
        /// </summary>
        private string rpmNoTesteDoMotor = string.Empty;

        /// <summary>
        /// Armazena a largura do trabalho.
        /// Utilizado para configuração ou monitoramento durante operação.
        /// </summary>
        private string larguraDoTrabalho = string.Empty;

        /// <summary>
        /// Armazena a velocidade teórica do trabalho
        /// </summary>
        private string velocidadeTeoricaDoTrabalho = string.Empty;

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="ModeloApresentacaoConfiguracaoDoAplicativoEletrico"/>.
        /// </summary>
        /// <param name="bus">
        /// Representa o barramento de mensagens utilizado na aplicação.
        /// </param>
        /// <param name="messageDialog">
        /// Gerencia a exibição de mensagens para o usuário dentro da aplicação.
        /// </param>
        /// <param name="modeloAplicacaoControladorFertilMotorEletrico">
        /// Representa o controlador de aplicação fertilizante com motor elétrico.
        /// </param>
        /// <param name="monitor">
        /// Representa o monitor de dispositivos.
        /// </param>
        public ModeloApresentacaoConfiguracaoDoAplicativoEletrico(
            Bus bus,
            MessageDialog messageDialog,
            ModeloAplicacaoControladorFertilMotorEletrico modeloAplicacaoControladorFertilMotorEletrico,
            MonitorDispositivos monitor)
        {
            this.bus = bus;
            this.messageDialog = messageDialog;
            this.ModeloAplicacaoControladorFertilMotorEletrico = modeloAplicacaoControladorFertilMotorEletrico;
            // FuncaoSalvar runs under SynchronizationBehavior.InvokeNewTask.
            this.ComandoSalvar = new SynchronizedCommand(this.FuncaoSalvar, SynchronizationBehavior.InvokeNewTask, true);
            this.ListaQuantidadeSessao = new List<int>();
            this.MonitorDispositivos = monitor;
            // This fills the selectable section counts 1 through 8 inclusive. The condition !(i >
            // 8) is the same as i <= 8.
            for (var i = 1; !(i > 8); i++)
            {
                this.ListaQuantidadeSessao.Add(i);
            }
        }

          /// <summary>
          /// Obtém ou define a quantidade de giros usados no teste do motor.
          /// </summary>
          public string QuantidadeDeGirosNoTesteMotor
          {
              get => this.quantidadeDeGirosNoTesteMotor;
              set
              {
                  if (string.Equals(this.quantidadeDeGirosNoTesteMotor, value, System.StringComparison.Ordinal))
                  {
                      return;
                  }

                  this.quantidadeDeGirosNoTesteMotor = value;
                  this.OnPropertyChanged(nameof(this.QuantidadeDeGirosNoTesteMotor));
              }
          }

        /// <summary>
        /// Obtém ou define o valor do RPM no teste do motor.
        /// </summary>
        public string RpmNoTesteDoMotor
        {
            get => this.rpmNoTesteDoMotor;
            set
            {
                if (string.Equals(this.rpmNoTesteDoMotor, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.rpmNoTesteDoMotor = value;
                this.OnPropertyChanged(nameof(this.RpmNoTesteDoMotor));
            }
        }

        /// <summary>
        /// Obtém ou define a largura do trabalho.
        /// </summary>
        public string LarguraDoTrabalho
        {
            get => this.larguraDoTrabalho;
            set
            {
                if (string.Equals(this.larguraDoTrabalho, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.larguraDoTrabalho = value;
                this.OnPropertyChanged(nameof(this.LarguraDoTrabalho));
            }
        }

        /// <summary>
        /// Obtém ou define a velocidade teórica do trabalho.
        /// </summary>
        public string VelocidadeTeoricaDoTrabalho
        {
            get => this.velocidadeTeoricaDoTrabalho;
            set
            {
                if (string.Equals(this.velocidadeTeoricaDoTrabalho, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                this.velocidadeTeoricaDoTrabalho = value;
                this.OnPropertyChanged(nameof(this.VelocidadeTeoricaDoTrabalho));
            }
        }

        /// <summary>
        /// Obtém a lista de quantidade de sessões disponíveis no aplicativo elétrico de fertilização.
        /// </summary>
        /// <remarks>
        /// Esta lista armazena as quantidades de sessões que estão disponíveis para seleção no aplicativo.
        /// </remarks>
        public IList ListaQuantidadeSessao { get; }

        /// <summary>
        /// Obtém ou define a quantidade de sessões que estão sendo usadas no aplicativo elétrico de fertilização.
        /// </summary>
        /// <remarks>
        /// Esta propriedade pode ser utilizada para monitorar ou ajustar o número de sessões atualmente em uso no aplicativo de fertilização elétrica.
        /// </remarks>
        public int QuantidadeSessao
        {
            get => this.quantidadeSessao;
            set
            {
                if (this.quantidadeSessao == value)
                {
                    return;
                }

                this.quantidadeSessao = value;
                this.OnPropertyChanged(nameof(this.QuantidadeSessao));
            }
        }
        /// <summary>
        /// Comando utilizado para salvar.
        /// </summary>
        public ICommand ComandoSalvar
        {
            get => this.comandoSalvar;
            set
            {
                if (Equals(this.comandoSalvar, value))
                {
                    return;
                }

                this.comandoSalvar = value;
                this.OnPropertyChanged(nameof(this.ComandoSalvar));
            }
        }

        /// <summary>
        /// obtém o controlador do aplicativo fertilizante com motor elétrico.
        /// </summary>
        public ModeloAplicacaoControladorFertilMotorEletrico ModeloAplicacaoControladorFertilMotorEletrico { get; }

        /// <summary>
        /// Obtém ou define o monitor de dispositivos trabalhando.
        /// </summary>
        private MonitorDispositivos MonitorDispositivos
        {
            get => this.monitorDispositivos;
            set
            {
                if (Equals(this.monitorDispositivos, value))
                {
                    return;
                }

                this.monitorDispositivos = value;
                this.OnPropertyChanged(nameof(this.MonitorDispositivos));
            }
        }

        /// <summary>
        /// Atualiza os parâmetros da tela passando as configurações para o aplicativo.
        /// </summary>
        public async void UpdateParametrosAplicativo()
        {
            // Com os dados do dispositivo aplicativo consultado pode ser feito a alteração dos dados para o objeto para ser alterado no cadastro do aplicativo.
            var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(this.bus, this.ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, this.ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();

            // The warning is not checked, so the fields are filled whenever a value is returned. A
            // parameter that is null becomes an empty string.
            if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader>? dispositivoAplicativo, out AvisosDispositivoAplicativo? aviso))
            {
                var parametrosAplicativoSpreader = ParametrosAplicativoSpreader.Criar(dispositivoAplicativo.Parametros.ListarParametros());

                // The invariant culture formats decimals with a dot, for example 1.5. This matches
                // the invariant parsing in FuncaoSalvar.
                this.RpmNoTesteDoMotor = parametrosAplicativoSpreader.RpmCalibracao?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                this.VelocidadeTeoricaDoTrabalho = parametrosAplicativoSpreader.VelocidadeTeorica?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                this.QuantidadeDeGirosNoTesteMotor = parametrosAplicativoSpreader.QuantidadeDeGirosNoTesteMotor?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
            }

            if (this.ModeloAplicacaoControladorFertilMotorEletrico.Controlador != null)
            {
                // The section widths are summed and then truncated to an integer. For example,
                // three sections of 1.5 give 4.5, which is shown as "4".
                var largura = (int)this.ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Sum(x => x.Largura.Value);
                this.LarguraDoTrabalho = largura.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // FuncaoSalvar compares this count against the controller's current section count
                // to decide whether to rebuild the sections.
                this.QuantidadeSessao = this.ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Count;
            }
        }

        /// <inheritdoc/>
        protected override Task OnRunFinishing()
        {
            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        protected override Task OnRunStarting(Void input)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Atualiza a quantidade de seção aplicadas.
        /// </summary>
        private async void FuncaoSalvar()
        {
            var consultaDispAplicativo = await RepositorioDispositivoAplicativoSpreader.ObterOuInicializar(this.bus, this.ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, this.ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo).NoSync();

            if (consultaDispAplicativo.TryGetValue(out DispositivoAplicativo<ParametrosAplicativoSpreader>? dispositivoAplicativo, out AvisosDispositivoAplicativo? aviso))
            {
                // A field that fails to parse keeps its stored value. Examples are an empty field,
                // or "1,5", because the invariant culture without AllowThousands rejects the
                // comma.
                if (float.TryParse(this.RpmNoTesteDoMotor, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var rpmMotor))
                {
                    dispositivoAplicativo.Parametros.RpmCalibracao = rpmMotor;
                }

                if (float.TryParse(this.VelocidadeTeoricaDoTrabalho, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var velocidadeTeorica))
                {
                    dispositivoAplicativo.Parametros.VelocidadeTeorica = velocidadeTeorica;
                }

                if (int.TryParse(this.QuantidadeDeGirosNoTesteMotor, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var quantidadeDeGirosNoTesteMotor))
                {
                    dispositivoAplicativo.Parametros.QuantidadeDeGirosNoTesteMotor = quantidadeDeGirosNoTesteMotor;
                }

                // The device application is saved even when no field parsed, which writes the
                // stored values back unchanged.
                await RepositorioDispositivoAplicativoSpreader.Alterar(this.bus, this.ModeloAplicacaoControladorFertilMotorEletrico.SessaoDoDispositivo.Identidade.IdentidadeDispositivo, dispositivoAplicativo).NoSync();
             }

            // Enviar configuração de secções/assessões para o módulo controlador.
            if (this.ModeloAplicacaoControladorFertilMotorEletrico.Identidade != null && this.MonitorDispositivos != null && this.ModeloAplicacaoControladorFertilMotorEletrico.Controlador != null)
            {
                if (this.QuantidadeSessao != this.ModeloAplicacaoControladorFertilMotorEletrico.Controlador.ConfiguracaoControlador.SessaoDeTrabalho.Secoes.Count)
                {
                    // Every new section is 1 metre wide. Choosing 4 sections gives four 1 m
                    // sections, and the next UpdateParametrosAplicativo then shows a width of "4".
                    var larguraSecao = new Metre[this.QuantidadeSessao];
                    for (var i = 0; i < this.QuantidadeSessao; i++)
                    {
                        larguraSecao[i] = new(1);
                    }

                    // The controller type value is cast to the Fertil controller type identity
                    // before the device controlling record is fetched or created.
                    var consultaControlando = await RepositorioDispositivoControlandoFertil.ObterOuInicializar(this.bus, this.ModeloAplicacaoControladorFertilMotorEletrico.Identidade.IdentidadeDispositivo, this.ModeloAplicacaoControladorFertilMotorEletrico.Identidade.IdentidadeDispositivo, (IdentidadeTipoControladorFertil)this.ModeloAplicacaoControladorFertilMotorEletrico.IdentidadeTipoControlador.Valor, larguraSecao.ToArray(), CancellationToken.None).WithSync();

                    // If the controlling record cannot be obtained, the warning is shown, this
                    // screen finishes, and the process exits with code 0.
                    if (!consultaControlando.TryGetValue(out DispositivoControlando<ParametroTipoAplicacaoFertil>? configuracoesControladorFertil, out AvisosDispositivoControlando? aviso1))
                    {
                        await this.messageDialog.ShowAsync(aviso1.ToString(), "Erro Trocando Secoes Fechando Aplicacao", EventLevel.Error).WithSync();
                        await this.Finish(Void.Value).WithSync();
                        Environment.Exit(0);
                    }

                    // The controller restarts after the new sections are stored and before the
                    // in-memory parameters are updated.
                    await this.ReiniciarControlador().WithSync();

                    // Atualizar as sessões no model de aplicação
                    var parametrosAplicacao = this.ModeloAplicacaoControladorFertilMotorEletrico.Parametros;

                    for (var x = 0; x < larguraSecao.Length; x++)
                    {
                        // The properties are found by name, from LarguraSecoe1 up to
                        // LarguraSecoeN. A name that does not exist is skipped without error, so
                        // renaming those properties silently stops the update.
                        typeof(ParametroTipoAplicacaoFertil).GetProperty($"LarguraSecoe{x + 1}")?.SetValue(parametrosAplicacao, larguraSecao[x]);
                    }

                    // This runs the section status command with the argument true once the widths
                    // are in place.
                    this.ModeloAplicacaoControladorFertilMotorEletrico.ComandoAlterarStatusSecao.Execute(true);
                }
            }
        }

        /// <summary>
        /// Realiza o reinício do aplicativo Elétrico.
        /// </summary>
        private async Task ReiniciarControlador()
        {
            // The controller is finalised, and the code then waits while a working device is still
            // selected. It checks once per second. After 10 checks (about 10 seconds) it shows an
            // error, finishes and exits the process. Only when no device is selected is the
            // controller initialised again.
            if (this.MonitorDispositivos == null)
            {
                return;
            }

            this.ModeloAplicacaoControladorFertilMotorEletrico.ComandoFinalizar.Execute(null);

            var cont = 0;
            while (this.MonitorDispositivos.MonitorDispositivosTrabalhando.Selecionado != null)
            {
                await Task.Delay(1000).NoSync();
                cont++;

                if (cont < 10)
                {
                    continue;
                }

                await this.messageDialog.ShowAsync("Erro trocando seções fechando aplicação", "Erro", EventLevel.Error).WithSync();
                await this.Finish(Void.Value).WithSync();
                Environment.Exit(0);
            }

            this.ModeloAplicacaoControladorFertilMotorEletrico.ComandoInicializar.Execute(null);
        }
    }
}
