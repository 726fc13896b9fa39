/*
 * Lists, searches, validates, saves and changes the status of CRM campaigns, and reads and writes
 * each campaign's header image. Queries are built as EFSelectParam or EFFilterParam objects whose
 * Filter expressions are extended with And before the repository runs them. CriarSelParam supplies
 * ordering by name and loads the related channel, segment, type and status. Status is stored as
 * the short value of CampanhaStatus, and the stamps for start checks, ending and removal come from
 * the database clock. ConcluirEnviadas depends on the client rows managed in the Envio part of
 * this class: a campaign closes only once none of its rows is pending.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.Crm;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.CanalEnvio;
using Consumer.ServiceAbstractions.Services.Crm.StatusCampanha;
using Consumer.ServiceAbstractions.Services.Crm.TipoCampanha;
using Consumer.Services.V20.Crm.Mappers;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Consumer.Services.V20.Crm
{
	public partial class CrmCampanhaService : ServiceUnit, ICrmCampanhaService
	{
		/// <summary>
		/// Base query for campaign listings, ordered by NOME and loading CANALENVIO, CRMSEGMENTO,
		/// CRMTIPOCAMPANHA and CRMSTATUSCAMPANHA along with each campaign for the mapper.
		/// </summary>
		private static CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CRMCAMPANHA> CriarSelParam()
		{
			return new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CRMCAMPANHA>()
			{
				Order = r => r.OrderBy(s => s.NOME)
			}.AddInclude(r => r.CANALENVIO).AddInclude(r => r.CRMSEGMENTO).AddInclude(r => r.CRMTIPOCAMPANHA).AddInclude(r => r.CRMSTATUSCAMPANHA);
		}

		public ListResponse<CampanhaModel> Listar()
		{
			try
			{
				var selParam = CriarSelParam();
				// Only active campaigns are listed; paused, concluded and other statuses are left
				// out.
				selParam.Filter = r => r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Ativa;
				var campanhas = Options.Unit.CrmCampanha.Select(selParam);

				var result = new System.Collections.Generic.List<CampanhaModel>();
				foreach (var campanha in campanhas)
				{
					var model = MapperCampanha.Map(campanha);
					result.Add(model);
				}

				return new ListResponse<CampanhaModel>(result);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<CampanhaModel>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<CampanhaModel>(ex);
			}
		}

		/// <summary>
		/// A null channel returns an empty successful list without querying. Otherwise it returns
		/// the campaigns on that channel that are active, paused or concluded, ordered by name; any
		/// other status is left out.
		/// </summary>
		public ListResponse<CampanhaModel> ListarTodasCampanhas(CanaisEnvio? canalEnvio)
		{
			var campanhas = new List<CampanhaModel>();

			if (!canalEnvio.HasValue)
				return new ListResponse<CampanhaModel>(campanhas);

			try
			{
				var selParam = CriarSelParam();
				selParam.Filter = r => (r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Ativa || r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Pausada || r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Concluida) && r.CODIGOCANALENVIO == (short)canalEnvio;

				var entities = Options.Unit.CrmCampanha.Select(selParam);
				foreach (var entity in entities)
				{
					var model = MapperCampanha.Map(entity);
					campanhas.Add(model);
				}

				return new ListResponse<CampanhaModel>(campanhas);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<CampanhaModel>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<CampanhaModel>(ex);
			}
		}

		/// <summary>
		/// Selects the active campaigns with TrackEntity set, changes each one's status to paused
		/// and passes it to Modify. The info log with the total is written only when at least one
		/// campaign is active. With none, success is returned and nothing is logged.
		/// </summary>
		public IExecutionResponse PausarTodasCampanhas()
		{
			try
			{
				var fp = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHA>();
				fp.Filter = r => r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Ativa;
				fp.SelectOptions.TrackEntity = true;

				var campanhas = Options.Unit.CrmCampanha.Select(fp);

				if (campanhas.Any())
				{
					this.Logger?.WriteInfo($"Pausando todas as campanhas ativas. Total: {campanhas.Count()}");
					foreach (var campanha in campanhas)
					{
						campanha.CODIGOCRMSTATUSCAMPANHA = (short)CampanhaStatus.Pausada;
						Options.Unit.CrmCampanha.Modify(campanha);
					}
				}

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ExecutionResponse(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Unlike Listar, this query includes no related entities. It takes only active campaigns,
		/// ordered by name, and the mapper reduces each one to a key-value pair.
		/// </summary>
		public ListResponse<KeyValuePair<int, string>> ListarChaveValor()
		{
			try
			{
				var sel = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHA>();
				sel.Filter = r => r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Ativa;
				sel.Order = r => r.OrderBy(s => s.NOME);
				var campanhas = Options.Unit.CrmCampanha.Select(sel);

				var result = new List<KeyValuePair<int, string>>();
				foreach (var campanha in campanhas)
				{
					var item = MapperCampanha.MapKV(campanha);
					result.Add(item);
				}

				return new ListResponse<KeyValuePair<int, string>>(result);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<KeyValuePair<int, string>>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<KeyValuePair<int, string>>(ex);
			}
		}

		/// <summary>
		/// Starts from the requested status and then narrows the result with the optional criteria
		/// below.
		/// </summary>
		public ListResponse<CampanhaModel> Pesquisar(PesquisaCampanhaParam param)
		{
			try
			{
				var selParam = CriarSelParam();
				selParam.Filter = r => r.CODIGOCRMSTATUSCAMPANHA == (short)param.Status;

				// The campaign must already have started and either have no end or end strictly
				// after now. Example: with now at 10:00, a campaign from 09:00 to 11:00 passes,
				// one ending at 10:00 does not, and one with no end passes.
				if (param.ValidarInicioTermino)
				{
					var agora = Options.CmdUnit.DbCmd.ObterDataHora();
					selParam.Filter = selParam.Filter.And(r => r.INICIOEM <= agora && (r.TERMINOEM == null || r.TERMINOEM > agora));
				}

				// A null TiposCampanha skips this filter. An empty collection builds an empty
				// list, so Contains matches nothing and the result is empty.
				if (param.TiposCampanha != null)
				{
					var tipos = new List<short>();
					foreach (var tipo in param.TiposCampanha)
						tipos.Add((short)tipo);

					selParam.Filter = selParam.Filter.And(r => tipos.Contains(r.CODIGOCRMTIPOCAMPANHA));
				}

				// This replaces the name ordering set by CriarSelParam; it does not add a second
				// sort key.
				if (param.OrdenarPorInicio)
				{
					selParam.Order = r => r.OrderBy(s => s.INICIOEM);
				}

				var campanhas = Options.Unit.CrmCampanha.Select(selParam);

				var result = new List<CampanhaModel>();
				foreach (var campanha in campanhas)
				{
					var model = MapperCampanha.Map(campanha);
					result.Add(model);
				}

				return new ListResponse<CampanhaModel>(result);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<CampanhaModel>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<CampanhaModel>(ex);
			}
		}

		/// <summary>
		/// A missing code becomes a RuleValidationException carrying the formatted not-found
		/// message, which one of the catches turns into a failed response.
		/// </summary>
		public SingleResponse<CampanhaDto> Selecionar(int codCampanha)
		{
			try
			{
				var entity = Options.Unit.CrmCampanha.Find(codCampanha);
				if (entity == null)
					throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codCampanha));

				return new SingleResponse<CampanhaDto>(MapperCampanha.MapDto(entity));
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteException(ex);
				return ex.Response.ToSingleResponse<CampanhaDto>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<CampanhaDto>(ex);
			}
		}

		/// <summary>
		/// Reports a name as taken only when a paused campaign with no INICIOEM has exactly that
		/// name. Campaigns with that name in any other status, or paused ones that have a start, do
		/// not block it. A taken name returns false with the message; otherwise a default response
		/// is returned.
		/// </summary>
		public SingleResponse<bool> ValidarNomeCampanha(CampanhaDto dto)
		{
			try
			{
				var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHA>();
				filter.Filter = r => r.NOME == dto.Nome && r.INICIOEM == null && r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Pausada;
				var existe = Options.Unit.CrmCampanha.Exists(filter);
				if (existe)
				{
					return new SingleResponse<bool>(false, "Nome indisponível. Existe uma campanha com esse mesmo nome.");
				}
				else
				{
					return new SingleResponse<bool>();
				}
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteException(ex);
				return ex.Response.ToSingleResponse<bool>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<bool>(ex);
			}
		}

		/// <summary>
		/// Fails when another campaign of the same type is already active. Comparing CODIGO with
		/// dto.Codigo stops a campaign from conflicting with its own row. Example: campaign 5 of
		/// type 2 is active; validating campaign 5 passes, while validating campaign 8 of type 2
		/// fails.
		/// </summary>
		public SingleResponse<bool> Validar(CampanhaDto dto)
		{
			try
			{
				var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHA>();
				filter.Filter = r => r.CODIGO != dto.Codigo && r.CODIGOCRMTIPOCAMPANHA == dto.CodigoTipoCampanha && r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Ativa;
				var existe = Options.Unit.CrmCampanha.Exists(filter);
				if (existe)
				{
					return new SingleResponse<bool>(false, "Não é possível ativar duas campanhas do mesmo tipo.");
				}
				else
				{
					return new SingleResponse<bool>();
				}
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteException(ex);
				return ex.Response.ToSingleResponse<bool>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<bool>(ex);
			}
		}

		/// <summary>
		/// Upserts like the other save methods. It loads the campaign when dto.Codigo is nonzero,
		/// maps and validates it, then calls Add when entity.CODIGO is still 0 and uses Add's
		/// return as the id; otherwise it calls Modify and returns the existing code.
		/// </summary>
		public SingleResponse<int?> Salvar(CampanhaDto dto)
		{
			try
			{
				dto.GetValidationResponse().ThrowWhenFalse();

				int? id;
				CRMCAMPANHA entity;

				if (dto.Codigo != 0)
					entity = Options.Unit.CrmCampanha.Find(dto.Codigo, true);
				else
					entity = new CRMCAMPANHA();

				MapperCampanha.Map(dto, entity);
				entity.GetValidationResponse().ThrowWhenFalse();

				if (entity.CODIGO == 0)
					id = Options.Unit.CrmCampanha.Add(entity);
				else
				{
					Options.Unit.CrmCampanha.Modify(entity);
					id = entity.CODIGO;
				}

				return new SingleResponse<int?>(id);
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<int?>(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Sets the new status, and for two statuses also a stamp from the database clock. Excluida
		/// stamps EXCLUIDOEM and copies that moment into INICIOEM when the campaign has none, so a
		/// removed campaign always has a start. Concluida stamps TERMINOEM, and any other status
		/// changes only the code. A missing campaign throws DBKeyNotFoundException, and every
		/// failure returns the generic save error without the exception.
		/// </summary>
		public IExecutionResponse AlterarStatus(int codCampanha, CampanhaStatus status)
		{
			try
			{
				this.Logger?.WriteInfo($"Alteração de status da campanha: {codCampanha} - {status}");

				var campanha = Options.Unit.CrmCampanha.Find(codCampanha, true);
				if (campanha == null)
					throw new Consumer.Common.Db.DBKeyNotFoundException(codCampanha);

				campanha.CODIGOCRMSTATUSCAMPANHA = (short)status;

				if (status == CampanhaStatus.Excluida)
				{
					campanha.EXCLUIDOEM = Options.CmdUnit.DbCmd.ObterDataHora();
					if (!campanha.INICIOEM.HasValue)
						campanha.INICIOEM = campanha.EXCLUIDOEM;
				}
				else if (status == CampanhaStatus.Concluida)
				{
					campanha.TERMINOEM = Options.CmdUnit.DbCmd.ObterDataHora();
				}

				Options.Unit.CrmCampanha.Modify(campanha);

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<short?>(false, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Concludes each active campaign of the given types that has no pending client row left,
		/// stamping TERMINOEM with the database time; the others stay active. A null array throws
		/// inside Select and comes back as the generic save error.
		/// </summary>
		public IExecutionResponse ConcluirEnviadas(TiposCampanha[] tiposCampanha)
		{
			try
			{
				var tipos = tiposCampanha.Select(r => (short)r).ToList();

				var fp = CriarSelParam();
				fp.SelectOptions.TrackEntity = true;
				fp.Filter = r => r.CODIGOCRMSTATUSCAMPANHA == (short)CampanhaStatus.Ativa && tipos.Contains(r.CODIGOCRMTIPOCAMPANHA);

				// Runs one existence query per active campaign found. Example: a campaign with 3
				// rows, 2 sent and 1 soft-deleted, has nothing pending and is concluded.
				foreach (var item in Options.Unit.CrmCampanha.Select(fp))
				{
					var filter = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHACLIENTE>();
					// Removed rows are excluded here, so only unsent customer rows that were not
					// soft-deleted keep the campaign open.
					filter.Filter = r => r.CODIGOCRMCAMPANHA == item.CODIGO && r.ENVIADOEM == null && r.EXCLUIDOEM == null;

					if (!Options.Unit.CrmCampanhaCliente.Exists(filter))
					{
						this.Logger?.WriteInfo($"Finalização da campanha: {item.CODIGO}");
						item.CODIGOCRMSTATUSCAMPANHA = (short)CampanhaStatus.Concluida;
						item.TERMINOEM = Options.CmdUnit.DbCmd.ObterDataHora();
						Options.Unit.CrmCampanha.Modify(item);
					}
				}

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<short?>(false, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Adds the number of send records to the Enviado total from the command's summary. A null
		/// summary is replaced by a blank ResumoCampanha so the addition still runs. Example: a
		/// summary Enviado of 40 plus 10 send records gives 50.
		/// </summary>
		public SingleResponse<ResumoCampanha> ObterInfoEnvio(int codCampanha)
		{
			try
			{
				var totalEnviados = Options.Unit.CrmCampanhaEnvio.ContarEnviado(codCampanha);

				var info = Options.CmdUnit.CrmCmd.SelecionarResumoCampanha(codCampanha);
				info ??= new ResumoCampanha();

				info.Enviado += totalEnviados;

				return new SingleResponse<ResumoCampanha>(info);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteException(ex);
				return ex.Response.ToSingleResponse<ResumoCampanha>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<ResumoCampanha>(ex);
			}
		}

		/// <summary>
		/// Counts client rows stamped as sent during the current day by the database clock,
		/// excluding soft-deleted rows and keeping only campaigns of the listed types. An empty
		/// array matches nothing and yields 0, while a null array throws in the foreach and returns
		/// a failed response.
		/// </summary>
		public SingleResponse<int?> ContarEnviosPorTipo(TiposCampanha[] tipos)
		{
			try
			{
				var codtipos = new List<short>();
				foreach (var item in tipos)
					codtipos.Add((short)item);

				var data = Options.CmdUnit.DbCmd.ObterDataHora();
				// Both day bounds come from extension helpers applied to the database time, and
				// the filter below treats both ends as inclusive.
				var inicio = data.RetornarPrimeiroMinutoDoDia();
				var termino = data.RetornarUltimoMinutoDoDia();

				var fp = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHACLIENTE>();
				fp.Filter = r => r.ENVIADOEM >= inicio && r.ENVIADOEM <= termino
					&& r.EXCLUIDOEM == null
					&& codtipos.Contains(r.CRMCAMPANHA.CODIGOCRMTIPOCAMPANHA);
				return new SingleResponse<int?>(Options.Unit.CrmCampanhaCliente.Count(fp));
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteException(ex);
				return ex.Response.ToSingleResponse<int?>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<int?>(ex);
			}
		}

		/// <summary>
		/// Builds the list from the static CampanhaVariaveis.Disponiveis set without touching the
		/// database. Each entry takes NomeQrCode as its name and an example sentence built with
		/// formatar set to false.
		/// </summary>
		public ListResponse<CampanhaVariavelModel> ListarVariaveis()
		{
			try
			{
				return new ListResponse<CampanhaVariavelModel>(
					CampanhaVariaveis.Disponiveis.Select(v => new CampanhaVariavelModel
					{
						Nome = v.NomeQrCode,
						Descricao = v.Descricao,
						Exemplo = v.MontarFraseExemplo(formatar: false),
					}).ToList()
				);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<CampanhaVariavelModel>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<CampanhaVariavelModel>(ex);
			}
		}

		#region Imagem

		/// <summary>
		/// A campaign without an image gives a successful response holding null rather than a
		/// failure.
		/// </summary>
		public SingleResponse<CampanhaImagemDto> SelecionarImagemCabecalho(int codCampanha)
		{
			try
			{
				var imagem = Options.Unit.CrmCampanhaImagem.SelecionarPorCampanha(codCampanha);
				return new SingleResponse<CampanhaImagemDto>(imagem != null ? MapperCampanhaImagem.MapDto(imagem) : null);
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<CampanhaImagemDto>(ex);
			}
		}

		/// <summary>
		/// Works like SelecionarImagemCabecalho but reads through SelecionarMidiaPorCampanha; a
		/// missing image likewise gives a successful null.
		/// </summary>
		public SingleResponse<CampanhaImagemDto> SelecionarMidiaImagemCabecalho(int codCampanha)
		{
			try
			{
				var imagem = Options.Unit.CrmCampanhaImagem.SelecionarMidiaPorCampanha(codCampanha);
				return new SingleResponse<CampanhaImagemDto>(imagem != null ? MapperCampanhaImagem.MapDto(imagem) : null);
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<CampanhaImagemDto>(ex);
			}
		}

		/// <summary>
		/// Keeps one header image per campaign. The image is looked up by campaign code, then
		/// updated in place when found or created when not. Success returns an empty response with
		/// no id.
		/// </summary>
		public IExecutionResponse SalvarImagemCabecalho(CampanhaImagemDto dto)
		{
			try
			{
				dto.GetValidationResponse().ThrowWhenFalse();

				var entity = Options.Unit.CrmCampanhaImagem.SelecionarPorCampanha(dto.CodigoCampanha, true) ?? new CRMCAMPANHAIMAGEM();

				MapperCampanhaImagem.Map(dto, entity);

				if (entity.CODIGO == 0)
					Options.Unit.CrmCampanhaImagem.Add(entity);
				else
					Options.Unit.CrmCampanhaImagem.Modify(entity);

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ExecutionResponse(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// AtualizarMidia returns the number of rows it changed. Zero is treated as not found,
		/// thrown as DBKeyNotFoundException and returned as the generic save error.
		/// </summary>
		public IExecutionResponse AtualizarMidiaImagemCabecalho(int codCampanha, string mediaId, DateTime enviadaEm)
		{
			try
			{
				var atualizados = Options.Unit.CrmCampanhaImagem.AtualizarMidia(codCampanha, mediaId, enviadaEm);
				if (atualizados == 0)
					throw new Consumer.Common.Db.DBKeyNotFoundException(codCampanha);

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ExecutionResponse(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		#endregion Imagem
	}
}
