/*
 * Instructions screen whose only action returns to the previously displayed presenter.
 */
using Vellenia.UI.MVP.Presenters;
using UnityEngine.SceneManagement;

namespace Vellenia.GMTK23.Presenters
{
    public class InstructionsPresenter : Presenter
    {
        public void OnBack() => DisplayPrevious();
    }
}
