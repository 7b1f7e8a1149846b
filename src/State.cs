namespace StickRun {
    /// <summary>
    /// A screen or game mode handled by the state manager. enter and exit must pair up.
    /// </summary>
    abstract class State {
        public abstract void enter();

        public abstract void exit();

        public abstract void update(double deltaTime);

        public abstract void draw();

        //string for state transition, null if none
        public abstract string getTransition();

        public abstract string getName();

    }

}
