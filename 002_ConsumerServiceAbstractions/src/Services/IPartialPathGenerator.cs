/*
 * Builds a partial path from a file name and date, and a source base path from a date.
 */
using System;

namespace Consumer.ServiceAbstractions.Services
{
    public interface IPartialPathGenerator
    {
        string GeneratePartialPath(string fileName, DateTime dataReferencia);
        string GenerateSourceBasePath(DateTime issuedAt);
    }
}
