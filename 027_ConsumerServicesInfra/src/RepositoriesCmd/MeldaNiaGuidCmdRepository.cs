/*
 * Runs thirteen parameterless update commands built by MeldaNiaGuidQuery. They cover combo, tag,
 * product, promotion, delivery-fee and wizard tables. Each method executes one command through the
 * base class's ExecutarUpdateInterno and returns its nullable int unchanged. The class adds no
 * checks, transactions or ordering between the updates, so the caller decides which tables to
 * process and in what sequence.
 */
using System.Data;
using Consumer.ServiceAbstractions.RepositoriesCmd;
using CALVONO.Common.Data.Command;
using FirebirdSql.Data.FirebirdClient;
using Consumer.Services.Infra.RepositoriesCmd.Mapping;
using Consumer.Services.Infra.RepositoriesCmd.Queries;

namespace Consumer.Services.Infra.RepositoriesCmd
{
	/// <summary>
	/// Each method assigns identifiers for the menu platform to one table through a fixed,
	/// parameterless update built by MeldaNiaGuidQuery.
	/// </summary>
	public class MeldaNiaGuidCmdRepository : CmdRepositoryModel, IMeldaNiaGuidCmdRepository
	{
		/// <summary>
		/// The connection is handed to CmdRepositoryModel unchanged, and this class stores nothing
		/// of its own.
		/// </summary>
		public MeldaNiaGuidCmdRepository(IDbConnection connection) : base(connection) { }

		public int? AtualizarGuidComboItem()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidComboItem();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidComboItemOpcao()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidComboItemOpcao();

			return ExecutarUpdateInterno(sqlCmd);
		}

		/// <summary>
		/// The public name is plural while the builder is singular (CriarAtualizacaoGuidEtiqueta).
		/// Each public method still pairs with exactly one builder.
		/// </summary>
		public int? AtualizarGuidEtiquetas()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidEtiqueta();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidProdutos()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidProdutos();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidProdutoDetalhe()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidProdutoDetalhe();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidProdutoDetalheComplemento()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidProdutoDetalheComplemento();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidProdutoPersonalizado()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidProdutoPersonalizado();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidProdutoTamanho()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidProdutoTamanho();

			return ExecutarUpdateInterno(sqlCmd);
		}

		/// <summary>
		/// Promocao and TaxaEntrega have no counterpart among the reset methods of
		/// CatalogoOnlineCmdRepository. The other tables here all appear in both classes.
		/// </summary>
		public int? AtualizarGuidPromocao()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidPromocao();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidTaxaEntrega()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidTaxaEntrega();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidWizard()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidWizard();

			return ExecutarUpdateInterno(sqlCmd);
		}

		/// <summary>
		/// As with Etiquetas, the plural public names for wizard options and questions map to the
		/// singular builders CriarAtualizacaoGuidWizardOpcao and
		/// CriarAtualizacaoGuidWizardPergunta.
		/// </summary>
		public int? AtualizarGuidWizardOpcoes()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidWizardOpcao();

			return ExecutarUpdateInterno(sqlCmd);
		}

		public int? AtualizarGuidWizardPerguntas()
		{
			SqlExecData<FbParameter> sqlCmd = MeldaNiaGuidQuery.CriarAtualizacaoGuidWizardPergunta();

			return ExecutarUpdateInterno(sqlCmd);
		}
	}
}
