/*
 * Holds the fertil module's Portuguese user texts as constants. A const value is compiled into
 * each caller, so changing one requires rebuilding the callers.
 */
namespace Solribex.Maquina.Controladores.ModeloAplicacao.Fertil.Resources;

public static class StringsFertil
{
    public const string ApresentacaoRelatorioGeral = "Relatório geral";
    public const string ApresentacaoRelatorioSessaoAtual = "Relatório da sessão atual";
    /// <summary>
    /// These three labels match Produto1 to Produto3 but are separate constants, so either set can
    /// change alone.
    /// </summary>
    public const string ApresentacaoVelocidadeSimuladaProduto1 = "Produto 1";
    public const string ApresentacaoVelocidadeSimuladaProduto2 = "Produto 2";
    public const string ApresentacaoVelocidadeSimuladaProduto3 = "Produto 3";
    public const string ConfiguracoesSalvas = "Configurações salvas";
    public const string DadosDeTanqueInvalidos = "Dados do tanque inválidos";
    public const string DispositivoControlandoENulo = "O dispositivo controlando é nulo";
    public const string DispositivoControlandoNaoEncontrado = "Dispositivo controlando não encontrado";
    /// <summary>
    /// Erro and ErroAlert hold the same text.
    /// </summary>
    public const string Erro = "Erro";
    public const string ErroAlert = "Erro";
    public const string ErroAoAbastecerOTanque = "Erro ao abastecer o tanque";
    public const string ErroAoSalvarConfiguracaoDeDoseTeorica = "Erro ao salvar a configuração de dose teórica";
    public const string ErroAoSalvarODispositivoControlando = "Erro ao salvar o dispositivo controlando";
    public const string ErroObtendoSessaoDoDispositivo = "Erro obtendo a sessão do dispositivo";
    public const string IdentidadeDoTrabalhoInvalida = "Identidade do trabalho inválida";
    public const string NaoFoiPossivelCadastrarOMapa = "Não foi possível cadastrar o mapa";
    /// <summary>
    /// Starts with a space, so it reads correctly only when appended after other text.
    /// </summary>
    public const string NoDispositivoControlando = " no dispositivo controlando";
    public const string OkLabel = "OK";
    /// <summary>
    /// P1 and P2 are two parts of one message about dose maps from different farms.
    /// </summary>
    public const string PopUpAtencaoDoseShapeEmFazendasDiferentesP1 = "Atenção: os mapas de dose são de fazendas diferentes.";
    public const string PopUpAtencaoDoseShapeEmFazendasDiferentesP2 = "Verifique os arquivos selecionados.";
    public const string PopUpAtencaoDoseShapeNaoTemPoligonos = "Atenção: o mapa de dose não tem polígonos.";
    public const string PopupTesteTitle = "Atenção";
    public const string Produto1 = "Produto 1";
    public const string Produto2 = "Produto 2";
    public const string Produto3 = "Produto 3";
    public const string SelecioneTipoDeControlador = "Selecione o tipo de controlador";
    public const string SemTrabalho = "Sem trabalho";
    public const string SessaoDoDispositivoFechada = "Sessão do dispositivo fechada";
    /// <summary>
    /// Ends with a colon and a space, so a value is expected to follow it.
    /// </summary>
    public const string SessaoDoDispositivoNaoEncontrada = "Sessão do dispositivo não encontrada: ";
    public const string Sucesso = "Sucesso";
}
