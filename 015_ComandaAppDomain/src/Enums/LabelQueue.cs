/*
 * Names queue labels as static properties, each returning a literal equal to its own property
 * name.
 */
namespace ComandaApp.Domain.Enums;

public static class LabelQueue
{
    public static string Agent => "Agent";
    public static string Notificacao => "Notificacao";
    public static string NotificacaoBot => "NotificacaoBot";
    public static string Processamento => "Processamento";
    public static string Impressao => "Impressao";
}
