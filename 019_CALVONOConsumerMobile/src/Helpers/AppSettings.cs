namespace CALVONO.Consumer.Mobile.Helpers
{
  /// <summary>
  /// Settings of the app that are read from the database and kept in memory.
  /// </summary>
  public static class AppSettings
  {
    /// <summary>
    /// Drops what was read so the next request reads the database again (region culture).
    /// </summary>
    public static void InicializarFromBD()
    {
      CulturaAplicacao.Recarregar();
    }
  }
}
