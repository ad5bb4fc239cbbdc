/*
 * State for a worker resting at home. It stops movement, puts magic books back at their recorded
 * pose and turns other workers to face, and hides the worker with a sound unless the config keeps
 * it visible at home.
 */
namespace game
{
    public class HomeIdleState : BaseState
    {
        private readonly IWorker _worker;

        public HomeIdleState(IWorker worker)
        {
            _worker = worker;
        }

        public override void OnStateEnter()
        {
            _worker.CharacterController.StopMoving();
            
            if (_worker.WorkerType == E_PEOPLE_TYPE.E_MAGIC_BOOK)
            {
                var book = _worker as MagicBookWorker;
                // A worker typed E_MAGIC_BOOK that is not a MagicBookWorker gets neither the
                // reposition nor RotateFace.
                if (book != null)
                {
                    _worker.CharacterController.SetDirection(book.BookHomeRotation);
                    _worker.CharacterController.SetCurrentPosition(book.BookHomePos);
                }
            }
            else
            {
                _worker.CharacterController.RotateFace();
            }

            if (!_worker.Config.VisibleAtHomePoint)
            {
                _worker.CharacterController.IsVisible = false;
                GameController.Instance.GetSoundManager().PlayOneShotSound("worker_in");
            }
        }

        public override void OnStateExit()
        {
            // Runs for every worker and restores visibility, whether or not it was hidden on
            // entry.
            _worker.CharacterController.IsVisible = true;
        }
    }
}
