/*
 * Runs eleven fixed update commands, one per online catalogue table, each built by
 * CatalogoOnlineQuery and executed through the base class's ExecutarUpdateInterno. No caller data
 * reaches any query, so each method issues the same statement every time it is called. The
 * nullable int from the base call is returned without inspection. The methods share nothing but
 * the connection given to the base constructor, and the class enforces no order among them. A
 * caller that needs several tables reset together must call each method itself, in whatever
 * sequence it requires.
 */
using System.Data;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using CALVONO.Common.Data.Command;
using FirebirdSql.Data.FirebirdClient;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;

namespace Consumer.Services.Infra.RepositoriesCmd
{
	public class CatalogoOnlineCmdRepository : CmdRepositoryModel, ICatalogoOnlineCmdRepository
	{
		/// <summary>
		/// The connection is only passed on to CmdRepositoryModel, and every command in this class
		/// runs through it.
		/// </summary>
		public CatalogoOnlineCmdRepository(IDbConnection connection) : base(connection) { }

		/// <summary>
		/// Every method follows this shape: a builder with no arguments creates the command, and
		/// the count from ExecutarUpdateInterno goes straight back to the caller.
		/// </summary>
		public int? ReiniciarEnvioCategoria()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioCategoria();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioComboItem()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioComboItem();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioComboItemOpcao()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioComboItemOpcao();

			return ExecutarUpdateInterno(sqlCmd);
		}

		/// <summary>
		/// Product, detail, complement, customised and size tables each have their own method, so
		/// calling this one does not touch the other product tables.
		/// </summary>
		public int? ReiniciarEnvioProduto()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioProduto();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioProdutoDetalhe()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioProdutoDetalhe();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioProdutoDetalheComplemento()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioProdutoDetalheComplemento();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioProdutoPersonalizado()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioProdutoPersonalizado();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioProdutoTamanho()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioProdutoTamanho();

			return ExecutarUpdateInterno(sqlCmd);
		}

		/// <summary>
		/// The Wizard, WizardOpcao and WizardPergunta resets are separate calls. A caller handling
		/// all three must invoke each one.
		/// </summary>
		public int? ReiniciarEnvioWizard()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioWizard();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioWizardOpcao()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioWizardOpcao();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? ReiniciarEnvioWizardPergunta()
		{
			SqlExecData<FbParameter> sqlCmd = CatalogoOnlineQuery.CriarReinicioEnvioWizardPergunta();

			return ExecutarUpdateInterno(sqlCmd);
		}
	}
}
