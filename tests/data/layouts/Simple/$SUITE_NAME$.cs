/*
 * Layout template with a namespace, a class and a body named by $PROJECT_NAME$, $SUITE_NAME$ and
 * $ITERATE_CASE$.
 */
namespace $PROJECT_NAME$ {
	class $SUITE_NAME$ {
$ITERATE_CASE$
	}
}
