namespace Consumer.ServiceAbstractions.Services.CatalogoOnline.Models
{
    /// <summary>
    /// Item-group change built from a wizard question, with the wizard link it came from.
    /// </summary>
    public class ItemGroupPerguntaChange
    {
        public ChangeItem Change { get; set; }
        public int CodigoWizard { get; set; }
    }
}
