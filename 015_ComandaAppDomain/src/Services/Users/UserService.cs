using ComandaApp.Domain.Entities;
using ComandaApp.Domain.Repositories.Users;
using ComandaApp.Domain.Services.Users.Interfaces;

namespace ComandaApp.Domain.Services.Users
{
    /// <summary>
    /// Serviço responsável por gerenciar operações de usuários.
    /// </summary>
    public class UserService : IUserService
    {
        /// <summary>
        /// Read-only repository: this service only queries users and never saves changes.
        /// </summary>
        private readonly IReadOnlyUserRepository _readOnlyUserRepository;

        /// <summary>
        /// Construtor da classe UserService.
        /// </summary>
        /// <param name="readOnlyUserRepository">Repositório de usuários.</param>
        public UserService(IReadOnlyUserRepository readOnlyUserRepository)
        {
            _readOnlyUserRepository = readOnlyUserRepository;
        }

        /// <summary>
        /// Obtém todos os usuários cadastrados.
        /// </summary>
        /// <returns>Lista de usuários.</returns>
        public async Task<List<User>> GetAllUsers()
        {
            return await _readOnlyUserRepository.GetUsers();
        }

        /// <summary>
        /// Forwards both keys to the repository unchanged; no trimming or validation happens here,
        /// so whatever the repository does on no match is what callers receive.
        /// </summary>
        public async Task<User> GetUserByUsernameAndId(string username, string id)
        {
            return await _readOnlyUserRepository.GetUserByUsernameAndId(username, id);
        }
    }
}
