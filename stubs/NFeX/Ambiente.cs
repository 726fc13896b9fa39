// Stands in for the Ambiente enum of the vendor's NF-e component: production 1, homologation 2,
// the tpAmb codes of the NF-e layout.
namespace NFeX
{
    public enum Ambiente
    {
        akProducao = 1,
        akHomologacao = 2
    }
}
