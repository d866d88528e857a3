using System;
using System.Collections.Generic;
using System.Linq;
using ImageVault.Common.Data;
using MigrationUI.Data.Iv3;

namespace MigrationUI.Actions.Analyzers
{
    /// <summary>
    /// Reuses the destination category whose whole name equals the source category's, ignoring
    /// case; otherwise plans a new one. Nested categories get their Iv4Cat by the same rule.
    /// </summary>
    public class CategoryAnalyzer : AnalyzerBase<Iv3Category, Category>
    {
        public CategoryAnalyzer(IAnalyseHost analyseHost) : base(analyseHost)
        {
        }

        public override void Analyze(Iv3Category category)
        {
            if (RefreshTargetValues != null)
                RefreshTargetValues(out TargetValues);

            AnalyzeNested(category.Categories);

            Category existing = FindByName(category.Name);
            if (existing != null)
                OnUseExisting(category, existing);
            else
                OnAddNew(category, new Category { Name = category.Name });
        }

        private void AnalyzeNested(IEnumerable<Iv3Category> categories)
        {
            foreach (Iv3Category nested in categories)
            {
                nested.Iv4Cat = FindByName(nested.Name) ?? new Category { Name = nested.Name };
                AnalyzeNested(nested.Categories);
            }
        }

        private Category FindByName(string name)
        {
            return TargetValues.FirstOrDefault(target => string.Equals(target.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
