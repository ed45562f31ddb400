/*
 * Generic store for classes with parameterless constructors; GetItem takes an expression tree, so
 * implementations can inspect or translate the condition.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TrainMemory.Core.Services.Repositories
{
    public interface IRepository<T> where T : class, new()
    {
        T GetItem(Expression<Func<T, bool>> condition);
        IList<T> GetAllItems();
        void Save(T item);
    }
}
