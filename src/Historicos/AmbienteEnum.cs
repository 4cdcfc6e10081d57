namespace PrincipalLibrary.Historicos
{
    public enum AmbienteEnum
    {
        
        ND = 0,
        OTIMIZA = 1,
        ORGAO = 2,
        EMPRESA = 3
    }
}
