/*
 * Contract for a titled editor of module parameters that accepts an edit handler.
 */
namespace ZALMEZO.AnalysisCommon
{
    public interface IModuleParamterEditor
    {
        void EditParameters();

        void SetEditHandler(ModuleParameterEditorHandler handler);

        string EditorTitle
        {
            get;
        }
    }
}
