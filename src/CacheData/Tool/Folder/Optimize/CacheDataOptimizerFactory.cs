/*
 * Builds the optimizer for an OperationKind. Plain Optimize returns the revision layer's optimizer
 * as it is. OptimizeVP and OptimizeRS wrap a new one in a decorator that checks and locks the
 * system project around the run. Each call creates new instances.
 */
using System;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands;
using ICacheDataOptimizer = Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands.ICacheDataOptimizer;
using CacheDataOptimizer = Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands.CacheDataOptimizer;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize
{
    public static class CacheDataOptimizerFactory
    {
        public static ICacheDataOptimizer Create(OperationKind operationKind)
        {
            switch (operationKind)
            {
                case OperationKind.Optimize:
                    return Create();
                case OperationKind.OptimizeVP:
                    return new CacheDataOptimizerVP(Create(), new VPProjectDataServiceCreator());
                case OperationKind.OptimizeRS:
                    return new CacheDataOptimizerRS(Create(), new RSProjectDataServiceCreator());
                case OperationKind.None:
                default:
                    // None and any undefined value are rejected with an ArgumentException that
                    // names the parameter.
                    throw new ArgumentException(operationKind + " is invalid!", nameof(operationKind));
            }
        }
        #region 内部処理

        private static ICacheDataOptimizer Create()
        {
            // The qualified name selects the revision-layer factory, not this static class of the
            // same name.
            return new Revision.Commands.CacheDataOptimizerFactory().Create();
        }

        #endregion
    }
}
