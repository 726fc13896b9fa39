/*
 * Extension methods that convert question-wizard entities to their models with MapObject and copy
 * models back onto existing entities with CopyPropertiesTo. Fields whose names differ are assigned
 * by hand in the entity-to-model direction only.
 */
using Consumer.ServiceAbstractions.Services.Produtos.PerguntaModels;
using CALVONO.Consumer.Data.Entities;
using CALVONO.Common.Extensions;

namespace Consumer.Services.V20.Produtos
{
	public static class MapperPergunta
	{
		public static AssistenteModel Map(this WIZARD source)
		{
			var model = source.MapObject<AssistenteModel>();

            // CODIGOWIZARDPERGUNTA has no same-named model property, so it is set after the
            // automatic mapping.
            model.CodigoPergunta = source.CODIGOWIZARDPERGUNTA; 
			return model;
		}

		public static void Map(this AssistenteModel source, WIZARD dest)
		{
			source.CopyPropertiesTo(dest);
		}

		public static PerguntaModel Map(this WIZARDPERGUNTAS source)
		{
			var model = source.MapObject<PerguntaModel>();
            
            // Cor is filled from ColorName after MapObject.
            model.Cor = source.ColorName;

            return model;
		}

		/// <summary>
		/// Writes onto an existing entity instead of creating one.
		/// </summary>
		public static void Map(this PerguntaModel source, WIZARDPERGUNTAS dest)
		{
			source.CopyPropertiesTo(dest);
		}

		public static PerguntaOpcaoModel Map(this WIZARDOPCOES source)
		{
			var model = source.MapObject<PerguntaOpcaoModel>();
			return model;
		}

		public static void Map(this PerguntaOpcaoModel source, WIZARDOPCOES dest)
		{
			source.CopyPropertiesTo(dest);
		}
	}
}
