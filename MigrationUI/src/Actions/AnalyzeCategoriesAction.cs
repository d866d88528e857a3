/*
 * Builds the category migration plan. It requires the stored album-to-category analysis, combines
 * the source categories with the categories generated from albums, and runs each one through a
 * CategoryAnalyzer. The analyzer reports back through the four callbacks, which record whether a
 * destination category is added or reused. When the loop ends, the plan is stored and exported.
 * Execute throws unless the album-to-category analysis was stored earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MigrationUI.Actions.Analyzers;
using MigrationUI.Data;
using MigrationUI.Data.Iv3;
using MigrationUI.DataAccess;
using Category = ImageVault.Common.Data.Category;

namespace MigrationUI.Actions
{
	[ActionDefinition(ActionTypeEnum.Analyze, 10, "Analyze Category migration.")]
	public class AnalyzeCategoriesAction : ActionBase
	{
		private IAnalyseHost _analyseHost;
		private CategoryAnalysisData _categoryAnalysisData;

		public override void Execute(IAnalyseHost analyseHost)
		{
			_analyseHost = analyseHost;
			// Each run starts from an empty result rather than loading a previously stored one.
			_categoryAnalysisData = new CategoryAnalysisData();
			Album2CategoryAnalysisData album2CategoryData = AnalysisDataStore.Instance.Load<Album2CategoryAnalysisData>();
			if (album2CategoryData == null)
				throw new Exception("Album2CategoryAnalysisData could not be loaded...");

			List<Iv3Category> categories = IvSourceDb.Instance.GetCategories().ToList();
			// Generated categories are appended, so they are analyzed after all source categories.
			categories.AddRange(album2CategoryData.GeneratedCategories);
			VerifyCategories(categories);

			var analyzer = new CategoryAnalyzer(analyseHost)
			{
				AddNew = AddNewCategory,
				UseExisting = UseExistingCategory,
				RefreshTargetValues = RefreshCategories,
				Info = Info
			};

			for (int i = 0; i < categories.Count; i++)
			{
				analyseHost.Status(string.Format("Analyzing category {0} of {1}", i + 1, categories.Count));
				analyzer.Analyze(categories[i]);
			}

			AnalysisDataStore.Instance.Store(_categoryAnalysisData);
			AnalysisDataStore.Instance.Export(_categoryAnalysisData);
		}

		private void VerifyCategories(List<Iv3Category> iv3Cats)
		{
		}

		private void AddNewCategory(Iv3Category iv3Cat, Category iv4Cat)
		{
			Log.Info("A new category, [IV4:" + iv4Cat.Name + "], will be created.");
			// Both collections are keyed by the source category, so Operation and CategoryMap
			// always get an entry together.
			_categoryAnalysisData.Operation.Add(iv3Cat, MigrationOperation.Add);
			_categoryAnalysisData.CategoryMap.Add(iv3Cat, iv4Cat);
		}

		private void UseExistingCategory(Iv3Category iv3Cat, Category iv4Cat)
		{
			Log.Info("The category, [IV4:" + iv4Cat.Name + "], will be reused as [IV3:" + iv3Cat.Name + "].");
			_categoryAnalysisData.Operation.Add(iv3Cat, MigrationOperation.Reuse);
			_categoryAnalysisData.CategoryMap.Add(iv3Cat, iv4Cat);
		}

		private void RefreshCategories(out List<Category> categories)
		{
			categories = IvDestinationViaApi.Instance.GetCategories();
		}

		private void Info(Iv3Category iv3Category, string message)
		{
			_analyseHost.Log(Level.Info, message);
		}
	}
}
