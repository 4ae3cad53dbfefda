/*
 * Counts callback-based operations started by Run and calls the Wait callback once the count
 * returns to zero, or immediately when nothing is pending.
 */
using System;

public class Parallel {
    private int _count;
    private Action _completed;

    public void Run<T>( Action<Action<T>> action, Action<T> handler ) {
        // Starting from zero begins a new batch, so any callback left from an earlier Wait is
        // dropped.
        if ( 0 == _count ) {
            _completed = null;
        }
        ++_count;
        action( t => {
            --_count;
            handler( t );
            if ( _count == 0 && null != _completed ) {
                _completed();
                _completed = null;
            }
        } );
    }

    public void Wait( Action completed ) {
        _completed = completed;
        if ( 0 == _count ) {
            _completed();
            _completed = null;
        }
    }
}
