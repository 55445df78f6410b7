using System.Collections.Generic;
using log4net;
using Antlr4.StringTemplate;

using SyvoVo.Converter;
using SyvoVo.Converter.Generators;
using DralaVo.Implementation;

/**
 * Generator Lieferer. Stellt alle Generatoren zur Verfügung,
 * die für die aktuelle Sprache unterstützt werden.
 */
internal sealed class SheetGeneratorRegistry {

	private SheetGenerator templateStore;
	protected SheetDocumentBuilder context;
	private IDictionary<int, ISheetGenerator> generators = new Dictionary<int, ISheetGenerator>();
	/// <summary>
	/// The template source is read from the context before InitGenerators runs, which depends on
	/// it.
	/// </summary>
	public SheetGeneratorRegistry(SheetDocumentBuilder context) {
		this.context = context;
		this.templateStore = context.GetOptionsSource();
		InitGenerators();
	}

	#region Static Fields

	private static readonly ILog mLog = LogManager.GetLogger(typeof(SheetGeneratorRegistry));

	#endregion // Static Fields

	/// <summary>
	/// One generator is registered for each template id that exists; an id whose template is null
	/// stays unregistered, and GetGenerator then returns null. Ids 4 and 5 are never registered.
	/// The order of the blocks does not matter, but Dictionary.Add throws on a duplicate, so each
	/// id may appear only once.
	/// </summary>
	private void InitGenerators() {

		int t = 0;
		Template template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new OverviewSheetGenerator(t, context);
			generators.Add(t, generator);
		}


		t = 1;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new LevelSheetGenerator(t, context);
			generators.Add(t, generator);
		}


		t = 2;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new BuildingSheetGenerator(t, context);
			generators.Add(t, generator);
		}

		t = 6;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new ReportSheetGenerator(t, context);
			generators.Add(t, generator);
		}

		t = 3;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new SummarySheetGenerator(t, context);
			generators.Add(t, generator);
		}

		t = 7;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new ChartSheetGenerator(t, context);
			generators.Add(t, generator);
		}

		t = 8;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new TableSheetGenerator(t, context);
			generators.Add(t, generator);
		}


		t = 9;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new MappingSheetGenerator(t, context);
			generators.Add(t, generator);
		}

		t = 10;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new WeatherSheetGenerator(t, context);
			generators.Add(t, generator);
		}

		t = 11;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new LinkSheetGenerator(t, context);
			generators.Add(t, generator);
		}


		t = 12;
		template = templateStore.GetTemplate(t);
		if(null != template) {
			ISheetGenerator generator = new NotesSheetGenerator(t, context);
			generators.Add(t, generator);
		}

	}

	/**
	 * Returns the generator for the specified task group.
	 * <br>
	 * Be careful with instantiating generators for names not supported
	 * in the current language. This leads to unspecified behavior.
	 *
	 * @param pTaskGroupID the taskGroupID
	 * @return the generator for the specified task group. Otherwise, if there is
	 *         no generator for the specified project group (name is not supported in
	 *         language), returns null.
	 */
	public ISheetGenerator GetGenerator(int pTaskGroupID) {

		// Callers get null for any unregistered id and must check for it.
		ISheetGenerator generator = null;
		if (!generators.TryGetValue(pTaskGroupID,out generator)) {

			// The missing generator is logged and recorded as a converter error whatever the log
			// level.
			string taskGroupName;

			if (TemplateNames.GetInstance().HasName(pTaskGroupID)) {
				taskGroupName = TemplateNames.GetInstance().GetName(pTaskGroupID);
			} else {
				// Fallback when no name exists for the id, e.g. "ID: 5".
				taskGroupName = "ID: " + pTaskGroupID;
			}
			mLog.Info("There is no generator for taskGroupName: " + taskGroupName);

			IList<ConverterError> errors = context.GetConverterResult().Errors;
			errors.Add(new ConverterError(ConverterError.ERROR_SHEET_GENERATOR_NOT_FOUND_ARG0_NAME, taskGroupName));

		}

		return generator;
	}

}
