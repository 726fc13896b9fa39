using System;
using System.Linq.Expressions;
using CALVONO.Common.Data.EF.Patterns.V2.Repositories;

namespace CALVONO.Common.Extensions
{
    public static class EFSelectParamExtensions
    {
        /// <summary>Loads the navigation property with the selected records; returns the same parameter so calls chain.</summary>
        public static EFSelectParam<TEntity> AddInclude<TEntity>(this EFSelectParam<TEntity> self, Expression<Func<TEntity, object>> include)
            where TEntity : class
        {
            self.SelectOptions.Includes.Add(include);
            return self;
        }
    }
}
