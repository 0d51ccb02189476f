/* Stands in for the old Graphviz API (libgraph's agopen, agnode, agedge, ... and gvc's gvLayout) that
   Callalin.GraphLayout calls: it keeps the graph in the structs below, which NativeMethods.cs mirrors field for
   field up to the last field it reads, and hands each layout to Debian's Graphviz (cgraph, 2.42). */
#ifndef GRAPHVIZ_STAND_IN_H
#define GRAPHVIZ_STAND_IN_H

/* cgraph's own names for the types and functions that this header and graphviz.c declare anew */
#define Agraph_t cg_Agraph_t
#define Agnode_t cg_Agnode_t
#define Agedge_t cg_Agedge_t
#define agopen cg_agopen
#define agclose cg_agclose
#define agnode cg_agnode
#define agedge cg_agedge
#define agattr cg_agattr
#define agset cg_agset
#define agget cg_agget
#define agfstnode cg_agfstnode
#define agnxtnode cg_agnxtnode
#define agfstout cg_agfstout
#define agnxtout cg_agnxtout
#define gvContext cg_gvContext
#define gvContextPlugins cg_gvContextPlugins
#define gvLayout cg_gvLayout
#define gvFreeLayout cg_gvFreeLayout
#include <graphviz/gvc.h>
#undef Agraph_t
#undef Agnode_t
#undef Agedge_t
#undef agopen
#undef agclose
#undef agnode
#undef agedge
#undef agattr
#undef agset
#undef agget
#undef agfstnode
#undef agnxtnode
#undef agfstout
#undef agnxtout
#undef gvContext
#undef gvContextPlugins
#undef gvLayout
#undef gvFreeLayout

typedef struct Agraph_t Agraph_t;
typedef struct Agnode_t Agnode_t;
typedef struct Agedge_t Agedge_t;

/* Each struct begins with its object in cgraph; u holds what the last gvLayout computed,
   in points but for a node's width and height (inches). */
struct Agraph_t {
	void *cg;
	struct { boxf bb; } u;
	Agnode_t *nodes;
};

struct Agnode_t {
	void *cg;
	char *name;
	struct { pointf coord; double width, height; void *shape_info; /* polygon_t * */ } u;
	Agnode_t *next;
	Agedge_t *out;
};

struct Agedge_t {
	void *cg;
	Agnode_t *tail, *head;
	struct { splines *spl; } u;
	Agedge_t *next;
};

#endif
