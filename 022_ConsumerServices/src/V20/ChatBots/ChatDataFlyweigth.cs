using Consumer.Common;
using Consumer.Common.Db;
using Consumer.CommonObjects.Logging;
using Consumer.CommonObjects.Responses;
using Consumer.ServiceAbstractions.Services;
using Consumer.ServiceAbstractions.Services.ChatBots;
using Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels;
using ChatBotModels = Consumer.ServiceAbstractions.Services.ChatBots.ChatBotModels;
using Consumer.ServiceAbstractions.Services.Configuracoes;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoModels;
using Consumer.ServiceAbstractions.Services.Configuracoes.ConfiguracaoTextoModels;
using Consumer.ServiceAbstractions.Services.Produtos;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoInfoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoModels;
using Consumer.ServiceAbstractions.Services.Produtos.ProdutoPersonalizadoModels;
using static Consumer.Services.PedidoOnline.ApiHelper;
using Consumer.Services.PedidoOnline.Extensions;
using Consumer.Utils.Extensions.Responses;
using MeldaNia.Dto;
using Microsoft.VisualBasic;
using CALVONO.Common;
using CALVONO.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Consumer.Services.V20.ChatBots
{
    public static class ChatDataFlyweigth
    {
        private static ILogger logger;
        private static DbAccessSettings dbSettings;
        private const string PROMPT_FILE = "wa-temp2";
        private static readonly string PromptFileName = Path.Combine(PathHelper.AppDataFolder, PROMPT_FILE);

        public static ChatBotModels.Merchant Merchant { get; private set; }

        public static List<ChatBotModels.WorkDay> WorkDays { get; private set; }

        public static List<string> PaymentMethods { get; private set; }

        public static string Instructions { get; set; }

        public static string ProductsText { get; set; }

        public static List<ProdutoPersonalizadoInfo> CustomProducts { get; set; }

        public static void Initialize(ILogger log, DbAccessSettings settings)
        {
            logger = log;
            dbSettings = settings;
        }

        public static async Task<IExecutionResponse> CarregarDadosAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            try
            {
                var botConfig = ConfiguracaoFlyweight.GetChatBotConfig(true);

                var responseCardapio = await ApiMd.ObterCardapioNovo();
                if (!responseCardapio.Success)
                    return responseCardapio;

                MdCardapioDto dadosCardapio = responseCardapio.Model;
                if (dadosCardapio == null)
                    return new ExecutionResponse(false, "Houve um problema ao obter os dados do seu cardápio MeldaNia, faça a publicação e tente novamente.");

                string urlCardapio = dadosCardapio.Url.RetornarUrlMeldaNia();

                // usa o dominio caso tenha um 
                if (!string.IsNullOrEmpty(dadosCardapio.UrlDominio))
                    urlCardapio = dadosCardapio.UrlDominio;

                Merchant = new ChatBotModels.Merchant
                {
                    Name = dadosCardapio.Nome,
                    Url = urlCardapio,
                    Phone = dadosCardapio.Telefone,
                    MinimumOrderAmount = dadosCardapio.ValorPedidoMinimoItens,
                    ShowAddress = dadosCardapio.MostrarEndereco,
                    EatInPlaceEnabled = dadosCardapio.HabilitarConsumirLocal,
                    PickupEnabled = dadosCardapio.HabilitarRetirada,
                    DeliveryEnabled = dadosCardapio.HabilitarDelivery,
                    Street = dadosCardapio.Endereco,
                    Number = dadosCardapio.Numero,
                    City = dadosCardapio.Cidade,
                    State = dadosCardapio.UF
                };

                WorkDays = (await ApiMd.ObterHorarioFuncionamentoMd())
                    .Where(r => !r.DataDelete.HasValue)
                    .OrderBy(r => r.DiaSemana).ThenBy(r => r.HorarioInicio)
                    .Select(r => new ChatBotModels.WorkDay { DayOfWeek = r.DiaSemana + 1, StartAt = r.HorarioInicio, EndAt = r.HorarioFim })
                    .ToList();

                PaymentMethods = (await ApiMd.ObterMdMetodosPagamentos())
                    .Where(r => !r.DataDelete.HasValue)
                    .OrderBy(r => r.FormaPagtoBandeiraDescricao)
                    .Select(r => r.FormaPagtoBandeiraDescricao)
                    .ToList();

                var ret = new ServiceFactory(logger, dbSettings).CriarProdutoPersonalizadoService().ListarComTamanhoAtivo(true);
                ret.ThrowWhenFalse();
                CustomProducts = ret.Model.ToList();

                Instructions = PreparePrompt(botConfig);

                return new ExecutionResponse();
            }
            catch (Exception ex)
            {
                return new ExecutionResponse(ex);
            }
        }

        private static string PreparePrompt(ChatBotConfig botConfig)
        {
            var promptParam = ("{restaurante}\n\n{produtos}");
            if (botConfig.PermiteEnviarPromptDefault)
            {
                DownloadPrompt();
                promptParam = System.IO.File.ReadAllText(PromptFileName, System.Text.Encoding.GetEncoding("ISO-8859-1")).Base64Decode();
            }
            else
            {
                var responseGetPrompt = new ServiceFactory(logger, dbSettings).CriarConfiguracaoTextoService().SelecionarValor(ConfiguracoesTexto.ChatBotInstrucoesPersonalizadas);
                promptParam = responseGetPrompt.Model ?? string.Empty;
            }

            var merchantInfos = string.Empty;
            if (botConfig.PermiteEnviarInfoRestaurante)
                merchantInfos = GetMerchantInfos();

            var merchantProducts = string.Empty;
            if (botConfig.PermiteEnviarInfoProdutos)
                merchantProducts = GetMerchantProducts(botConfig.ProductTemplate);

            ProductsText = merchantProducts;

            string instructionsOutput = promptParam
                .Replace("{urlCompleta}", Merchant.Url)
                .Replace("{restaurante}", merchantInfos)
                .Replace("{produtos}", string.Empty);

            if (CustomProducts.Any())
            {
                instructionsOutput = instructionsOutput.Replace("{instrucao_adicional_produto}",
                $"\nQuando o cliente pedir um(a) {string.Join(", ", CustomProducts.Select(p => p.Descricao))} ou item meio a meio, metade um sabor e metade outro, informe ele que será necessário realizar o pedido pelo link.\n");
            }
            else
                instructionsOutput = instructionsOutput.Replace("{instrucao_adicional_produto}", string.Empty);

            WritePromptOutput(instructionsOutput);
            return instructionsOutput;
        }

        private static void DownloadPrompt()
        {
            try
            {
                using (WebClient wb = new WebClient())
                {
                    wb.Encoding = Encoding.UTF8;
                    var content = wb.DownloadString(new Uri(DownloadHelper.UrlWhatsAppBotPrompt));
                    System.IO.File.WriteAllText(PromptFileName, content.Base64Encode());
                }
            }
            catch { }
        }

        public static string GetMerchantProducts(string productsTemplate)
        {
            try
            {
                var param = new PesquisaListaTipoProdutoParam
                {
                    Tipos = new List<ProdutoTipos>
                {
                    ProdutoTipos.ProdutoComum,
                    ProdutoTipos.Combo
                },
                    Plataforma = PlataformaVendaProdutos.Online,
                    SomenteAtivos = true,
                };

                var ret = new ServiceFactory(null, dbSettings).CriarProdutoService().ListarPorTipoProduto(param);
                List<string> dadosProdutos = ret?.Model?.OrderBy(p => p.NomeCategoriaProduto)
                    .ThenBy(p => p?.Tipo)
                    .ThenBy(p => p.NomeSimplesProduto)
                    .ThenBy(p => p?.Tamanho)
                    .Select(p => productsTemplate.Replace(
                        "{nome_categoria}", p.NomeCategoriaProduto.Trim())
                        .Replace("{tipo_produto}", p.Tipo?.Trim())
                        .Replace("{nome_produto}", p.NomeSimplesProduto.Trim())
                        .Replace("{tamanho_produto}", p.Tamanho?.Trim())
                        .Replace("{descricao_produto}", p.Descricao?.Trim())
                        .Replace("{preco_venda}", p.Valor.ToString("C"))
                    ).ToList();

                return
    $@"
## Início do Produtos.txt - informações sobre os produtos disponíveis no site para pedidos ##
{GetSanitizedProductsPrompt(string.Join("\n\n", dadosProdutos))}
## Fim do Produtos.txt ##";
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string GetCurrentDateTimeText()
        {
            try
            {
                var agora = DateTimeOffset.Now;
                var diaSemana = (int)agora.DayOfWeek + 1;
                var diaSemanaNome = DateAndTime.WeekdayName(diaSemana, true, FirstDayOfWeek.Sunday).ToUpper();
                var diaSemanaNomeCompleto = DateAndTime.WeekdayName(diaSemana, false, FirstDayOfWeek.Sunday);
                return $"{diaSemanaNome} ({diaSemanaNomeCompleto}), {agora:dd/MM/yyyy}, {agora:HH:mm} (UTC{agora:zzz})";
            }
            catch
            {
                return string.Empty;
            }
        }


        public static string GetOpenStatusText()
        {
            try
            {
                var agora = DateTimeOffset.Now;
                var hoje = (int)agora.DayOfWeek + 1;
                var ontem = hoje == 1 ? 7 : hoje - 1;
                var horaAtual = agora.TimeOfDay;

                var aberto = WorkDays.FirstOrDefault(w => EstaDentroDoPeriodo(w, hoje, ontem, horaAtual));

                if (aberto != null)
                {
                    return $"ABERTO (fecha às {aberto.EndAt:hh\\:mm})";
                }

                // Se estiver fechado, busca se há algum horário para HOJE que ainda falte acontecer
                var horarioHojeFuturo = WorkDays
                    .Where(w => w.DayOfWeek == hoje && w.StartAt > horaAtual)
                    .OrderBy(w => w.StartAt)
                    .FirstOrDefault();

                if (horarioHojeFuturo != null)
                {
                    return $"FECHADO (abre às {horarioHojeFuturo.StartAt:hh\\:mm})";
                }

                return "FECHADO";
            }
            catch
            {
                return string.Empty;
            }
        }

        private static bool EstaDentroDoPeriodo(ChatBotModels.WorkDay w, int hoje, int ontem, TimeSpan horaAtual)
        {
            bool virouDia = w.EndAt <= w.StartAt;

            // Verifica o período agendado para o dia de hoje
            if (w.DayOfWeek == hoje)
            {
                if (!virouDia)
                    return horaAtual >= w.StartAt && horaAtual < w.EndAt;
                else
                    return horaAtual >= w.StartAt; // Ex: Hoje começa 18:00 e vira para amanhã
            }
            // Verifica se a casa ainda está aberta dos turnos virados que começaram ontem
            else if (w.DayOfWeek == ontem && virouDia)
            {
                return horaAtual < w.EndAt;
            }

            return false;
        }

        public static string GetMerchantInfos()
        {
            try
            {
                var sbWorkDays = new StringBuilder();
                foreach (var workDay in WorkDays)
                {
                    var dow = DateAndTime.WeekdayName(workDay.DayOfWeek, true, FirstDayOfWeek.Sunday);
                    sbWorkDays.AppendLine($"{dow.ToUpper()} - {workDay.StartAt:hh\\:mm} às {workDay.EndAt:hh\\:mm}");
                }

                var sbAddress = new StringBuilder();
                if (Merchant.ShowAddress)
                {
                    if (Merchant.EatInPlaceEnabled || Merchant.PickupEnabled)
                    {
                        sbAddress.AppendLine();
                        sbAddress.AppendLine("Endereço:");
                        sbAddress.AppendLine(Merchant.Street + ", " + Merchant.Number + ", " + Merchant.City + ", " + Merchant.State);
                        sbAddress.AppendLine();
                    }
                }

                var sbMinOrdemAmount = new StringBuilder();
                if (Merchant.MinimumOrderAmount > 0)
                {
                    sbAddress.AppendLine();
                    sbAddress.AppendLine($"Pedido Mínimo: {Merchant.MinimumOrderAmount:C}");
                    sbAddress.AppendLine();
                }

                var sbDeliveryOptions = new StringBuilder();
                if (Merchant.DeliveryEnabled)
                    sbDeliveryOptions.AppendLine("Delivery");
                if (Merchant.PickupEnabled)
                    sbDeliveryOptions.AppendLine("Retirada");
                if (Merchant.EatInPlaceEnabled)
                    sbDeliveryOptions.AppendLine("Consumir no local");

                string deliveryFees = LoadDeliveryFees();

                string merchantInfos = $@"
## Início do Restaurante.txt - informações sobre o restaurante ##
{deliveryFees}
Horários de Funcionamento:
{sbWorkDays}
Telefone:
{Merchant.Phone}
{sbAddress}
Opções de entrega:
{sbDeliveryOptions}
Opções de pagamento:
{string.Join("\n", PaymentMethods)}
{sbMinOrdemAmount}

## Fim do Restaurante.txt ##";
                return merchantInfos;
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string LoadDeliveryFees()
        {
            try
            {
                var retDeliveryFees = new ServiceFactory(null, dbSettings).CriarProdutoInfoService().ListarTaxaEntrega();
                var menorTempo = retDeliveryFees?.Model?.Min(p => p.TempoEstimadoEmMinutos);
                var maiorTempo = retDeliveryFees?.Model?.Max(p => p.TempoEstimadoEmMinutos);

                if (!menorTempo.HasValue || !maiorTempo.HasValue)
                    return string.Empty;

                return $"\nTempo de Entrega: {menorTempo}-{maiorTempo}min\n";
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string GetSanitizedProductsPrompt(string products)
        {
            return Regex.Replace(products, @"(?<=\S)\s+(?=\S)|(\r\n)|(\n\n)", match =>
            {
                if (match.Value.Contains("\r\n"))
                    return "\r\n";
                if (match.Value.Contains("\n\n"))
                    return "\n\n";
                return " ";
            });
        }

        private static void WritePromptOutput(string instructionsOutput)
        {
        }
    }
}
