/*
 * Saves campaign send records and manages the rows that link a campaign to a client. A client row
 * is marked sent by stamping ENVIADOEM and removed by stamping EXCLUIDOEM instead of deleting it.
 * Every listing and count here therefore filters on EXCLUIDOEM being null, and a row counts as
 * pending while both stamps are null. Saves follow one sequence: validate the DTO, load the entity
 * or create a blank one, map, validate the entity, then Add or Modify. Each method catches its
 * exceptions, logs them through the optional Logger and returns a failed response instead of
 * throwing.
 */
using Consumer.CommonObjects;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services.Crm.Campanhas;
using Consumer.ServiceAbstractions.Services.Crm.StatusCampanha;
using Consumer.Services.V20.Crm.Mappers;
using Consumer.Utils.Extensions;
using Consumer.Utils.Extensions.Logging;
using Consumer.Utils.Extensions.Responses;
using CALVONO.Common.Extensions;
using CALVONO.Consumer.Data.Entities;
using System;
using System.Linq;

namespace Consumer.Services.V20.Crm
{
	partial class CrmCampanhaService
	{
		#region Envio

		/// <summary>
		/// Upserts a send record: a nonzero dto.Codigo loads the existing row, and zero starts a
		/// new entity. There is a single catch, so anything thrown, including by a validation step,
		/// comes back as the generic save message without the exception's details.
		/// </summary>
		public SingleResponse<int?> SalvarEnvio(CampanhaEnvioDto dto)
		{
			try
			{
				dto.GetValidationResponse().ThrowWhenFalse();

				int? id;
				CRMCAMPANHAENVIO entity;

				if (dto.Codigo != 0)
					entity = Options.Unit.CrmCampanhaEnvio.Find(dto.Codigo, true);
				else
					entity = new CRMCAMPANHAENVIO();

				MapperCampanhaEnvio.Map(dto, entity);
				entity.GetValidationResponse().ThrowWhenFalse();

				// The branch reads entity.CODIGO after mapping. A blank entity with CODIGO 0 goes
				// to Add, whose return value becomes the id, while a loaded row keeps its own
				// code.
				if (entity.CODIGO == 0)
					id = Options.Unit.CrmCampanhaEnvio.Add(entity);
				else
				{
					Options.Unit.CrmCampanhaEnvio.Modify(entity);
					id = entity.CODIGO;
				}

				return new SingleResponse<int?>(id);
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<int?>(false, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		#endregion Envio

		#region Cliente

		/// <summary>
		/// Shared query base for client rows, ordered by CODIGO and loading the related CLIENTE
		/// with each row. Callers set Filter and, for searches, Take.
		/// </summary>
		private static CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHACLIENTE> CriarSelCliente()
		{
			return new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHACLIENTE>()
			{
				Order = r => r.OrderBy(s => s.CODIGO)
			}.AddInclude(r => r.CLIENTE);
		}

		public ListResponse<CampanhaClienteModel> ListarCliente(int codCampanha)
		{
			try
			{
				var sel = CriarSelCliente();
				// Soft-deleted rows are left out; rows already sent are still listed.
				sel.Filter = r => r.CODIGOCRMCAMPANHA == codCampanha && r.EXCLUIDOEM == null;
				var list = Options.Unit.CrmCampanhaCliente.Select(sel);

				var result = new System.Collections.Generic.List<CampanhaClienteModel>();
				foreach (var item in list)
				{
					var model = MapperCampanhaCliente.Map(item);
					result.Add(model);
				}

				return new ListResponse<CampanhaClienteModel>(result);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<CampanhaClienteModel>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<CampanhaClienteModel>(ex);
			}
		}

		/// <summary>
		/// Works like ListarCliente, but can restrict the result to unsent rows and cap its size.
		/// Example: Quantidade 50 with NaoEnviado true returns the first 50 pending rows by CODIGO.
		/// </summary>
		public ListResponse<CampanhaClienteModel> PesquisarCliente(int codCampanha, PesquisaClienteParam param)
		{
			try
			{
				var sel = CriarSelCliente();

				sel.Filter = r => r.CODIGOCRMCAMPANHA == codCampanha && r.EXCLUIDOEM == null;

				if (param.NaoEnviado)
					sel.Filter = sel.Filter.And(r => r.ENVIADOEM == null);

				// Whatever Quantidade holds becomes Take, and the CODIGO ordering from
				// CriarSelCliente decides which rows fall inside the cap.
				sel.Take = param.Quantidade;

				var list = Options.Unit.CrmCampanhaCliente.Select(sel);

				var result = new System.Collections.Generic.List<CampanhaClienteModel>();
				foreach (var item in list)
				{
					var model = MapperCampanhaCliente.Map(item);
					result.Add(model);
				}

				return new ListResponse<CampanhaClienteModel>(result);
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<CampanhaClienteModel>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<CampanhaClienteModel>(ex);
			}
		}

		/// <summary>
		/// This Find call passes no second argument, unlike the update methods. A missing code
		/// becomes a RuleValidationException carrying the formatted not-found message, which one of
		/// the catches turns into a failed response.
		/// </summary>
		public SingleResponse<CampanhaClienteDto> SelecionarCliente(int codCampanhaCliente)
		{
			try
			{
				var entity = Options.Unit.CrmCampanhaCliente.Find(codCampanhaCliente);
				if (entity == null)
					throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codCampanhaCliente));

				return new SingleResponse<CampanhaClienteDto>(MapperCampanhaCliente.MapDto(entity));
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteException(ex);
				return ex.Response.ToSingleResponse<CampanhaClienteDto>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<CampanhaClienteDto>(ex);
			}
		}

		/// <summary>
		/// Follows the same upsert sequence as SalvarEnvio, but here the failure response is built
		/// from the exception together with the generic save message.
		/// </summary>
		public SingleResponse<int?> SalvarCliente(CampanhaClienteDto dto)
		{
			try
			{
				dto.GetValidationResponse().ThrowWhenFalse();

				int? id;
				CRMCAMPANHACLIENTE entity;

				if (dto.Codigo != 0)
					entity = Options.Unit.CrmCampanhaCliente.Find(dto.Codigo, true);
				else
					entity = new CRMCAMPANHACLIENTE();

				MapperCampanhaCliente.Map(dto, entity);
				entity.GetValidationResponse().ThrowWhenFalse();

				if (entity.CODIGO == 0)
					id = Options.Unit.CrmCampanhaCliente.Add(entity);
				else
				{
					Options.Unit.CrmCampanhaCliente.Modify(entity);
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
		/// Creates the row through the command unit, passing only the campaign and client codes. No
		/// entity mapping or entity validation runs here, and the id is whatever that command
		/// returns.
		/// </summary>
		public SingleResponse<int?> CriarCliente(CampanhaClienteDto dto)
		{
			try
			{
				dto.GetValidationResponse().ThrowWhenFalse();

				var id = Options.CmdUnit.CrmCampanhaClienteCmd.SalvarCliente(dto.CodigoCampanha, dto.CodigoCliente);
				return new SingleResponse<int?>(id);
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<int?>(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Marks one client row as sent. A null momento falls back to the time read from the
		/// database server. A missing row throws and returns the generic save error.
		/// </summary>
		public IExecutionResponse RegistrarEnvioCliente(int codCampanhaCliente, DateTime? momento)
		{
			try
			{
				var entity = Options.Unit.CrmCampanhaCliente.Find(codCampanhaCliente, true);
				if (entity == null)
					throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codCampanhaCliente));

				entity.ENVIADOEM = momento ?? Options.Unit.Db.ObterDataHoraServidor();
				Options.Unit.CrmCampanhaCliente.Modify(entity);

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<short?>(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Soft-deletes one client row by stamping EXCLUIDOEM with server time. After that the row
		/// drops out of every listing and pending count in this class.
		/// </summary>
		public IExecutionResponse InativarCliente(int codCampanhaCliente, InativacaoParam param)
		{
			try
			{
				var entity = Options.Unit.CrmCampanhaCliente.Find(codCampanhaCliente, true);
				if (entity == null)
					throw new RuleValidationException(string.Format(Resources.Services.PadraoRes.NaoLocalizado, codCampanhaCliente));

				entity.EXCLUIDOEM = Options.Unit.Db.ObterDataHoraServidor();
				Options.Unit.CrmCampanhaCliente.Modify(entity);

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<short?>(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Soft-deletes every pending row of one client whose campaign is active or paused. Rows
		/// already sent, rows already removed, and rows in campaigns with any other status are left
		/// unchanged. Server time is read once per row inside the loop.
		/// </summary>
		public IExecutionResponse InativarCampanhasCliente(int codCliente)
		{
			var statusvalidos = new[] { (short)CampanhaStatus.Ativa, (short)CampanhaStatus.Pausada };
			try
			{
				var sel = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFSelectParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHACLIENTE>();
				sel.Filter = r => r.CODIGOCLIENTE == codCliente && r.ENVIADOEM == null && r.EXCLUIDOEM == null && statusvalidos.Contains(r.CRMCAMPANHA.CODIGOCRMSTATUSCAMPANHA);
				var entities = Options.Unit.CrmCampanhaCliente.Select(sel);
				foreach (var entity in entities)
				{
					entity.EXCLUIDOEM = Options.Unit.Db.ObterDataHoraServidor();
					Options.Unit.CrmCampanhaCliente.Modify(entity);
				}

				return new ExecutionResponse();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<short?>(ex, Resources.Services.PadraoRes.ErroAoSalvar);
			}
		}

		/// <summary>
		/// Passes the client code and the same active-or-paused status set used by
		/// InativarCampanhasCliente to a command that returns code and text pairs. This method
		/// applies no filtering of its own.
		/// </summary>
		public ListResponse<System.Collections.Generic.KeyValuePair<int, string>> ListarCampanhasCliente(int codCliente)
		{
			var statusvalidos = new[] { (short)CampanhaStatus.Ativa, (short)CampanhaStatus.Pausada };
			try
			{
				return new ListResponse<System.Collections.Generic.KeyValuePair<int, string>>(Options.CmdUnit.CrmCmd.SelecionarCampanhaCliente(codCliente, statusvalidos));
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToListResponse<System.Collections.Generic.KeyValuePair<int, string>>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new ListResponse<System.Collections.Generic.KeyValuePair<int, string>>(ex);
			}
		}

		/// <summary>
		/// Counts a campaign's pending rows using the same test ConcluirEnviadas applies before
		/// concluding a campaign. Example: 10 rows, of which 7 were sent and 1 was soft-deleted,
		/// gives 2.
		/// </summary>
		public SingleResponse<int?> ContarEnvioPendente(int codCampanha)
		{
			try
			{
				var fp = new CALVONO.Common.Data.EF.Patterns.V2.Repositories.EFFilterParam<CALVONO.Consumer.Data.Entities.CRMCAMPANHACLIENTE>();
				fp.Filter = r => r.CODIGOCRMCAMPANHA == codCampanha && r.ENVIADOEM == null && r.EXCLUIDOEM == null;
				return new SingleResponse<int?>(Options.Unit.CrmCampanhaCliente.Count(fp));
			}
			catch (ResponseException ex)
			{
				this.Logger?.WriteResponse(ex.Response);
				return ex.Response.ToSingleResponse<int?>();
			}
			catch (Exception ex)
			{
				this.Logger?.WriteException(ex);
				return new SingleResponse<int?>(ex);
			}
		}

		#endregion Cliente
	}
}
