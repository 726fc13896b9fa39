/*
 * Builds one change for upload in an ingest request. EntityType, EntityId and Operation identify
 * the change, and ChangedAt and CreatedAt are normalized to UTC on assignment. SetFields turns a
 * dictionary of changed values into the JSON text held in Fields. EntityType must be set before
 * SetFields, because the allowed names come from a static map keyed by it. That map is built once
 * by reflection over the const strings of the CatalogFieldNames groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using MeldaNia.Provider.Models.Catalog;

namespace MeldaNia.Provider.Models.CatalogSync
{
    public class IngestChangeItem
    {
        // Formato canônico: os setters abaixo normalizam tudo que entra pra UTC.
        private DateTime _changedAt;
        private DateTime? _createdAt;

        public string EntityType { get; set; }

        public Guid EntityId { get; set; }

        public CatalogChangeOperation Operation { get; set; }

        /// <summary>
        /// A fresh Guid is made per instance, so separately built items get distinct ids unless one
        /// is overwritten.
        /// </summary>
        public Guid ChangeId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// JsonInclude lets System.Text.Json use the private setter, so deserialized items keep
        /// their Fields text. Within this class, only SetFields writes it.
        /// </summary>
        [JsonInclude]
        public string Fields { get; private set; }

        public DateTime ChangedAt
        {
            get => _changedAt;
            // A default value is stored as it is. Local and Unspecified values go through
            // ToUniversalTime, which treats Unspecified as local time. For example, 10:00 Local at
            // UTC−3 is stored as 13:00 UTC.
            set => _changedAt = value == default || value.Kind == DateTimeKind.Utc
                ? value
                : value.ToUniversalTime();
        }

        /// <summary>
        /// Quando o item nasceu na origem. Opcional: convertido pra UTC; um valor default vira nulo.
        /// </summary>
        public DateTime? CreatedAt
        {
            get => _createdAt;
            // Both null and default become null. A UTC value is kept, and any other kind is
            // converted as in ChangedAt.
            set => _createdAt = value.HasValue && value.Value != default
                ? (value.Value.Kind != DateTimeKind.Utc ? value.Value.ToUniversalTime() : value)
                : null;
        }

        /// <summary>
        /// Serializa os campos mudados pra dentro do item. Valida os nomes contra as constantes
        /// de <see cref="CatalogFieldNames"/> da entidade indicada em <see cref="EntityType"/> e
        /// rejeita os campos que só trafegam no feed (<see cref="CatalogFieldNames.IsFeedOnly"/>).
        /// </summary>
        public void SetFields(IDictionary<string, object> fields)
        {
            // A null or empty dictionary clears Fields and returns before the EntityType check, so
            // this path works even with no EntityType.
            if (fields is null || fields.Count == 0)
            {
                this.Fields = null;
                return;
            }

            // The lookup is ordinal, so "item" is rejected while "Item" passes.
            if (string.IsNullOrEmpty(this.EntityType)
                || !FieldNamesByEntityType.TryGetValue(this.EntityType, out var allowed))
                throw new InvalidOperationException(
                    $"Defina um {nameof(EntityType)} conhecido (veja CatalogEntityType) antes de chamar {nameof(SetFields)}.");

            // The first bad key throws and Fields keeps its earlier value. The allowed check runs
            // first, so a feed-only name missing from the entity's constants gets the
            // invalid-field message instead.
            foreach (var name in fields.Keys)
            {
                if (!allowed.Contains(name))
                    throw new ArgumentException(
                        $"Campo \"{name}\" não é válido para {nameof(EntityType)} \"{this.EntityType}\".", nameof(fields));
                if (CatalogFieldNames.IsFeedOnly(name))
                    throw new ArgumentException(
                        $"Campo \"{name}\" só trafega no feed (nuvem → PDV) e é descartado em silêncio num ingest. " +
                        $"Foto sobe por CatalogAdmin.UploadItemImageAsync; ChangedAt é a propriedade do próprio " +
                        $"item, não uma chave de {nameof(IngestChangeItem.Fields)}.", nameof(fields));
            }

            // The default options apply no naming policy, so keys are written exactly as given and
            // values by their runtime type.
            this.Fields = JsonSerializer.Serialize(fields, FieldsSerializerOptions);
        }

        private static Dictionary<string, HashSet<string>> BuildFieldNamesByEntityType()
        {
            // Keys are the EntityType strings that SetFields accepts, matched ordinally.
            var map = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);
            map["Item"] = BuildFieldNames(typeof(CatalogFieldNames.ItemField));
            map["Category"] = BuildFieldNames(typeof(CatalogFieldNames.CategoryField));
            map["Size"] = BuildFieldNames(typeof(CatalogFieldNames.SizeField));
            map["SizeType"] = BuildFieldNames(typeof(CatalogFieldNames.SizeTypeField));
            map["ItemGroup"] = BuildFieldNames(typeof(CatalogFieldNames.ItemGroupField));
            map["ItemOptionGroup"] = BuildFieldNames(typeof(CatalogFieldNames.ItemOptionGroupField));
            return map;
        }

        private static HashSet<string> BuildFieldNames(Type fieldGroup)
        {
            var names = new HashSet<string>(StringComparer.Ordinal);
            // FlattenHierarchy also picks up public constants declared on base classes of the
            // group.
            var constants = fieldGroup.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            foreach (var constant in constants)
            {
                // Only const strings count; static readonly fields are not literals and are
                // skipped.
                if (constant.IsLiteral && constant.FieldType == typeof(string))
                    names.Add((string)constant.GetRawConstantValue());
            }
            return names;
        }

        private static readonly JsonSerializerOptions FieldsSerializerOptions = new JsonSerializerOptions();
        /// <summary>
        /// This is built once during static initialization, and every instance shares it read-only.
        /// </summary>
        private static readonly Dictionary<string, HashSet<string>> FieldNamesByEntityType = BuildFieldNamesByEntityType();
    }
}
